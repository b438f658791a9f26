// The login jobs through the login screen (TestLoginUI, FacebookLogin), Core, MainController and
// MossBA against the server stand-in: register, auto-login, the register errors, a wrong password
// and Facebook sign-in with no linked account.
using AldeTra;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;

public class LoginTest
{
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
            Assert.Equal("Ana@Ana", account.email);
            Assert.Equal(Server.Md5("a"), account.password);
            Assert.Equal("Ana", PlayerPrefs.GetString("name"));
        }
    }

    [Fact]
    public void ASecondBootLogsTheSavedNameBackIn()
    {
        using (Game first = new Game())
        {
            first.Register("Bia");
            using (Game second = new Game(first.server))
            {
                PlayerPrefs.SetString("name", "Bia");
                TestLoginUI login = second.Boot();
                Assert.True(login.login_in.activeSelf);
                Assert.False(login.login.activeSelf);
                Assert.True(second.Until(() => Menu("Bia")));
                Assert.Single(first.server.Accounts);
            }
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
            Core.main.moss.loginAuthError += () => refused = true;
            PlayerPrefs.SetString("name", "Caio");
            login.LoginAcc();
            Assert.True(game.Until(() => refused));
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
            FB.SignInNextLogin("4242", "token");
            login.LoginFacebook();
            Assert.True(game.Until(() => login.txt_error.text == "Facebook doesn't have any account synced"));
            Assert.True(UIManager.manager == null);
        }
    }
}
