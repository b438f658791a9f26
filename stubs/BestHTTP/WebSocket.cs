// Stands for the BestHTTP library's WebSocket client: hands on to .NET's ClientWebSocket and raises its events on the engine's frame loop.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP.WebSocket
{
    public class WebSocket
    {
        public Action<WebSocket> OnOpen;
        public Action<WebSocket, string> OnMessage;
        public Action<WebSocket, ushort, string> OnClosed;
        public Action<WebSocket, Exception> OnError;
        public HTTPRequest InternalRequest;
        public bool IsOpen => isOpen;

        private readonly ClientWebSocket socket = new ClientWebSocket();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private Task sending = Task.CompletedTask;
        private volatile bool isOpen, closing;

        public WebSocket(Uri uri)
        {
            InternalRequest = new HTTPRequest(uri);
        }

        public void Open()
        {
            if (InternalRequest.Proxy != null) socket.Options.Proxy = InternalRequest.Proxy.ToWebProxy();
            Task.Run(Run);
        }

        private async Task Run()
        {
            try
            {
                await socket.ConnectAsync(InternalRequest.Uri, cancel.Token);
                isOpen = true;
                EngineHost.Post(() => OnOpen?.Invoke(this));
                var buffer = new byte[8192];
                var frame = new MemoryStream();
                while (true)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        isOpen = false;
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.NormalClosure);
                        string reason = result.CloseStatusDescription ?? "";
                        EngineHost.Post(() => OnClosed?.Invoke(this, code, reason));
                        return;
                    }
                    frame.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    string message = Encoding.UTF8.GetString(frame.ToArray());
                    frame.SetLength(0);
                    // Binary messages are dropped here; BestHTTP hands them to an OnBinary event,
                    // which this stub does not have.
                    if (result.MessageType == WebSocketMessageType.Text)
                        EngineHost.Post(() => OnMessage?.Invoke(this, message));
                }
            }
            catch (Exception e)
            {
                isOpen = false;
                if (closing) EngineHost.Post(() => OnClosed?.Invoke(this, 1000, ""));
                else EngineHost.Post(() => OnError?.Invoke(this, e));
            }
            finally { socket.Dispose(); }
        }

        public void Send(string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            Queue(() => socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None));
        }

        public void Close()
        {
            if (closing) return;
            closing = true;
            if (!isOpen) { cancel.Cancel(); return; }
            isOpen = false;
            Queue(() => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
            cancel.CancelAfter(TimeSpan.FromSeconds(5));
        }

        // Sends go out one at a time, in the order they were asked for, from any thread.
        private void Queue(Func<Task> send)
        {
            lock (cancel)
                sending = sending.ContinueWith(_ => socket.State == WebSocketState.Open ? send() : Task.CompletedTask).Unwrap();
        }
    }
}
