// Stands for the BestHTTP library's HTTP part (HTTPManager, HTTPRequest, HTTPResponse, HTTPProxy, its logger): hands on to .NET's HttpClient, calling back on the engine's frame loop.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.Logger
{
    public enum Loglevels { All, Information, Warning, Error, Exception, None }

    public interface ILogger { Loglevels Level { get; set; } }

    public class DefaultLogger : ILogger { public Loglevels Level { get; set; } = Loglevels.Error; }
}

namespace BestHTTP
{
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public static class HTTPManager
    {
        public static HTTPProxy Proxy;
        public static Logger.ILogger Logger = new Logger.DefaultLogger();
    }

    public class HTTPProxy
    {
        public Uri Address;
        public NetworkCredential Credentials;

        public HTTPProxy(Uri address, NetworkCredential credentials = null, bool isTransparent = true)
        {
            Address = address; Credentials = credentials;
        }

        public IWebProxy ToWebProxy() => new WebProxy(Address) { Credentials = Credentials };
    }

    public class HTTPResponse
    {
        public int StatusCode;
        public string Message;
        public byte[] Data;
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? "" : Encoding.UTF8.GetString(Data);
    }

    public class HTTPRequest
    {
        public Uri Uri;
        public object Tag;
        public HTTPProxy Proxy = HTTPManager.Proxy;
        public HTTPRequestStates State = HTTPRequestStates.Initial;
        public Exception Exception;
        public HTTPResponse Response;
        public OnDownloadProgressDelegate OnProgress;
        public TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback = null)
        {
            Uri = uri; this.callback = callback;
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            Task.Run(async () =>
            {
                try
                {
                    var handler = new HttpClientHandler();
                    if (Proxy != null) handler.Proxy = Proxy.ToWebProxy();
                    using var client = new HttpClient(handler) { Timeout = Timeout };
                    // Every request here is sent as a GET, since this stub has no method argument;
                    // BestHTTP requests can also be sent as POST and other methods.
                    using var resp = await client.GetAsync(Uri);
                    Response = new HTTPResponse { StatusCode = (int)resp.StatusCode, Message = resp.ReasonPhrase, Data = await resp.Content.ReadAsByteArrayAsync() };
                    State = HTTPRequestStates.Finished;
                }
                catch (TaskCanceledException e) { Exception = e; State = HTTPRequestStates.TimedOut; }
                catch (Exception e) { Exception = e; State = HTTPRequestStates.Error; }
                EngineHost.Post(() =>
                {
                    // Progress is reported once, after the whole body has arrived; BestHTTP
                    // reports download progress repeatedly while the data comes in.
                    if (Response != null) OnProgress?.Invoke(this, Response.Data.Length, Response.Data.Length);
                    callback?.Invoke(this, Response);
                });
            });
            return this;
        }
    }
}
