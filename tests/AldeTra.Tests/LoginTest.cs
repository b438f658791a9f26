// The login jobs through the login screen (TestLoginUI, FacebookLogin), Core, MainController and
// MossBA against the server stand-in: register, auto-login, a guest, the register errors, a wrong
// password, Facebook sign-in, the language switch and the texts, and FileManager's image download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AldeTra;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test builds its own Game, so each one starts from a reset engine and a fresh server,
/// except where a second Game is handed the first one's server.
/// </summary>
public class LoginTest
{
    /// <summary>
    /// The menu counts as reached only once a UIManager exists and its account panel shows this
    /// name, which also tells apart a menu left over from an earlier login.
    /// </summary>
    static bool Menu(string name)
    {
        return UIManager.manager != null && UIManager.manager.panelConta.txt_nome.text == name;
    }

    [Fact]
    public void RegisteringANameReachesTheMenuWithTheNewAccount()
    {
        using (Game game = new Game())
        {
            game.Register("Ana");
            PanelConta conta = UIManager.manager.panelConta;
            Assert.Equal(new[] { "500", "100", "1" }, new[] { conta.txt_credits.text, conta.txt_gems.text, conta.txt_nivel.text });
            Server.Account account = game.Account("Ana");
            // Registering through the screen takes only a name: the server stores the email as
            // name@name and the password as the MD5 of "a".
            Assert.Equal("Ana@Ana", account.email);
            Assert.Equal(Server.Md5("a"), account.password);
            Assert.Equal("Ana", PlayerPrefs.GetString("name"));

            // The boot loaded the texts, then started main once.
            Assert.True(Core.IsSet);
            Assert.Equal("Server error", Core.locale["server_error"]);
            // A single invocation on the login event shows main was started once; a second start
            // would subscribe its handler again.
            Assert.Single(Core.main.moss.userLogin_Evt.GetInvocationList());
        }
    }

    [Fact]
    public void ASecondBootLogsTheSavedNameBackIn()
    {
        using (Game first = new Game())
        {
            first.Register("Bia");
            // The second Game reuses the first server, so the account registered above is still
            // there for the auto-login.
            using (Game second = new Game(first.server))
            {
                // The saved name is set after the second Game is built and before its boot reads
                // it.
                PlayerPrefs.SetString("name", "Bia");
                TestLoginUI login = second.Boot();
                // The login_in panel showing while the login panel is hidden is the auto-login
                // path, not the register form.
                Assert.True(login.login_in.activeSelf);
                Assert.False(login.login.activeSelf);
                Assert.True(second.Until(() => Menu("Bia")));
                // One account on the server shows the auto-login signed into the existing account
                // rather than registering a new one.
                Assert.Single(first.server.Accounts);
            }
        }
    }

    [Fact]
    public void AGuestReachesTheMenuWithTheGuestAccount()
    {
        using (Game game = new Game())
        {
            game.Boot();
            Core.main.helper.profile.ConnectGuest();
            // "Guest1" is the name the server gives the first guest on a fresh server.
            Assert.True(game.Until(() => Menu("Guest1")));
            lock (game.server.Sync)
                Assert.Equal(Core.main.player.id, Assert.Single(game.server.Accounts).id);
        }
    }

    [Fact]
    public void ALanguageSwitchRestartsAndLogsTheSavedNameBackIn()
    {
        using (Game game = new Game())
        {
            game.Register("Lia");
            UIManager menu = UIManager.manager;
            Core.UpdateLanguageAndRestart("pt");
            // A different UIManager shows the restart built a new menu instead of keeping the old
            // one.
            Assert.True(game.Until(() => UIManager.manager != menu && Menu("Lia")));
            Assert.Equal("pt", PlayerPrefs.GetString("Language"));
            Assert.Equal("pt", Core.Language);
        }
    }

    [Fact]
    public void ALanguageWithNoTextsStartsWithoutThemAndAMissingOneFailsToLoad()
    {
        // An empty localization file under a language folder "vazio" gives a language with no
        // texts. The finally block deletes the folder so later tests never see it.
        string folder = Path.Combine(Application.dataPath, "StreamingAssets", "data", "vazio");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "localization.json"), "");
        try
        {
            using (Game game = new Game())
            {
                PlayerPrefs.SetString("Language", "vazio");
                game.Boot();
                // A key that the loaded texts lack reads as "???".
                Assert.Equal("???", Core.locale["server_error"]);

                // Settings load, then a language with no file fails.
                List<bool> loads = new List<bool>();
                // A separate FileManager over the running core, so its LoadedEvent reports only
                // these two loads, in order: settings for "en" succeed, then "xx", which has no
                // file, fails.
                FileManager files = new FileManager(Core.Instance);
                files.LoadedEvent += (success, core) => loads.Add(success);
                files.Init("en");
                files.LoadJsonFiles("xx", "");
                Assert.True(game.Until(() => loads.Count == 2));
                Assert.Equal(new[] { true, false }, loads);
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void RegisterErrorsShowOnTheLoginScreen()
    {
        using (Game game = new Game())
        {
            lock (game.server.Sync)
                game.server.CreateAccount("Taken", "Taken@Taken", Server.Md5("a"));
            TestLoginUI login = game.Boot();

            // A one-letter name is refused on the screen: nothing is sent, so no loading shows.
            login.name_input.text = "A";
            login.Register();
            Assert.Equal("Name must have between 2 and 14 characters", login.txt_error.text);
            Assert.False(Core.Instance.loading.activeSelf);

            login.name_input.text = "Taken";
            login.Register();
            Assert.True(game.Until(() => login.txt_error.text == "User already exists"));
            // The refused name added no account, and no menu was built.
            Assert.Single(game.server.Accounts);
            Assert.True(UIManager.manager == null);
        }
    }

    [Fact]
    public void AWrongPasswordDoesNotReachTheMenu()
    {
        using (Game game = new Game())
        {
            lock (game.server.Sync)
                game.server.CreateAccount("Caio", "Caio@Caio", Server.Md5("other"));
            TestLoginUI login = game.Boot();
            bool refused = false;
            // The auth-error event is the only sign of the refusal, because the screen shows no
            // error text in this case.
            Core.main.moss.loginAuthError += () => refused = true;
            PlayerPrefs.SetString("name", "Caio");
            login.LoginAcc();
            Assert.True(game.Until(() => refused));
            // Sixty more frames give a late menu time to appear before the test checks that none
            // did.
            game.Step(60);
            Assert.True(UIManager.manager == null);
            lock (game.server.Sync)
                Assert.DoesNotContain(game.server.Sessions, s => s.Account != null);
        }
    }

    [Fact]
    public void FacebookSignInWithNoLinkedAccountIsRefused()
    {
        using (Game game = new Game())
        {
            TestLoginUI login = game.Boot();
            // The next Facebook login signs in as user "4242" with this token, and no account on
            // the server is linked to that id.
            FB.SignInNextLogin("4242", "token");
            login.LoginFacebook();
            Assert.True(game.Until(() => login.txt_error.text == "Facebook doesn't have any account synced"));
            Assert.True(UIManager.manager == null);
        }
    }

    [Fact]
    public void FacebookSignInToALinkedAccountReachesItsMenu()
    {
        using (Game game = new Game())
        {
            lock (game.server.Sync)
                game.server.CreateAccount("Duda", "Duda@Duda", Server.Md5("a"), 4242);
            TestLoginUI login = game.Boot();
            FB.SignInNextLogin("4242", "token");
            login.LoginFacebook();
            Assert.True(game.Until(() => Menu("Duda")));
        }
    }

    [Fact]
    public void AnImageDownloadsAsATextureAndAMissingOneAsNull()
    {
        // Binding port 0 on loopback makes the system pick a free port. It is read and released,
        // then handed to the HttpListener.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The body served for icon.png, compared byte for byte with the texture's bytes below.
        byte[] png = { 137, 80, 78, 71, 1, 2, 3 };
        using (HttpListener http = new HttpListener())
        using (Game game = new Game())
        {
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            http.BeginGetContext(Serve, null);
            // Answers one request: icon.png gets the bytes and any other path gets 404. It then
            // waits for the next request, because each BeginGetContext takes only one.
            void Serve(IAsyncResult ar)
            {
                HttpListenerContext c = http.EndGetContext(ar);
                if (c.Request.Url.AbsolutePath == "/icon.png")
                    c.Response.OutputStream.Write(png, 0, png.Length);
                else
                    c.Response.StatusCode = 404;
                c.Response.Close();
                http.BeginGetContext(Serve, null);
            }
            game.Boot();
            string url = "http://127.0.0.1:" + port + "/icon.png", missing = "http://127.0.0.1:" + port + "/none.png";
            // none starts as a real texture, so its null at the end can only come from the
            // download callback.
            Texture2D icon = null, none = new Texture2D(1, 1);
            string iconUrl = null, noneUrl = null;
            Core.file.DownloadImage(url, null, (u, t) => { iconUrl = u; icon = t; });
            Core.file.DownloadImage(missing, null, (u, t) => { noneUrl = u; none = t; });
            // The test waits for both callbacks, because the two downloads finish in no set order.
            Assert.True(game.Until(() => iconUrl != null && noneUrl != null));
            Assert.Equal(url, iconUrl);
            Assert.Equal(png, icon.bytes);
            Assert.Equal(missing, noneUrl);
            Assert.Null(none);
        }
    }
}
