// The start: does the engine's part and no more. It builds the CoreSetup scene, registers the
// scenes the login flow reaches, and steps the frame loop while the game's own classes run.
// Usage: Start [name]. With the game's server stand-in running, a first run registers the name
// and later runs log the saved name back in; when the menu loads it prints the account panel.
// The tutorial needs touch input, so the start begins as a player who has been through it.
using System;
using System.IO;
using AldeTra;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        EngineHost.PlayerPrefsPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        PlayerPrefs.SetInt("tutorial", 1);
        Scenes.Register();
        TestLoginUI login = null;
        EngineHost.RegisterScene("Intro", () => login = Scenes.Intro());
        Scenes.CoreSetup();

        bool registered = false;
        bool menu = EngineHost.StepUntil(() =>
        {
            if (!registered && login != null && login.login.activeSelf && Core.main.moss.GetSessionToken != null && args.Length > 0)
            {
                login.name_input.text = args[0];
                login.Register();
                registered = true;
            }
            return UIManager.manager != null && Time.frameCount > 0 && UIManager.manager.panelConta.txt_nome.text != "";
        }, 60f);

        if (!menu)
        {
            Console.WriteLine(PlayerPrefs.HasKey("name") ? "The menu was not reached." : "Give a name to register: Start <name>");
            return 1;
        }

        PanelConta conta = UIManager.manager.panelConta;
        Console.WriteLine("Name: " + conta.txt_nome.text + "  Level: " + conta.txt_nivel.text + "  XP: " + conta.txt_xp.text);
        Console.WriteLine("Coins: " + conta.txt_credits.text + "  Gems: " + conta.txt_gems.text);
        Console.WriteLine("Rank: " + conta.txt_rank.text + "  Trophies: " + conta.txt_trofeus.text);
        Console.WriteLine("Health: " + conta.txt_currency_vida.text + "  Attack: " + conta.txt_currency_attack.text + "  Special: " + conta.txt_currency_special.text);
        return 0;
    }
}
