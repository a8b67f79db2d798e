// The start: loads the game scene, plays one game from the slingshot to the score panel, and prints it.
// Arguments (all optional): --pull N (how far, 0 to 200) --angle DEG (which way, 0 = right) --seed N
// --sandwich/--power/--energy/--cloud/--trampoline/--plane LEVEL (upgrade levels, through FinnGame's setters).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Returns 0 when the score total appeared and the engine logged no errors, 1 otherwise, and 2
    /// on a bad argument.
    /// </summary>
    public static int Main(string[] args)
    {
        // Defaults used when an argument is not given.
        Dictionary<string, float> arg = new Dictionary<string, float>
        {
            { "pull", 200 }, { "angle", 155 }, { "seed", 5 },
            { "sandwich", 0 }, { "power", 0 }, { "energy", 0 }, { "cloud", 0 }, { "trampoline", 0 }, { "plane", 0 },
        };
        // Arguments are read in pairs, and a lone last argument is ignored. An unknown key or a
        // number that does not parse prints the usage and exits.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string key = args[i].TrimStart('-');
            // Parsed with the invariant culture, so decimals use a point whatever the system
            // locale.
            if (!arg.ContainsKey(key) || !float.TryParse(args[i + 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- [--pull 0..200] [--angle deg] [--seed n] [--sandwich|--power|--energy|--cloud|--trampoline|--plane level]");
                return 2;
            }
            arg[key] = v;
        }

        // The engine, saved prefs and random seed are reset before loading, so a run depends only
        // on its arguments.
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState((int)arg["seed"]);
        GameScene scene = GameScene.Load();
        Player player = new Player(scene, line => Console.WriteLine($"[{Time.time,6:0.00}s] {line}"));
        player.Frame();
        FinnGame game = scene.finnGame;
        game.setSandwich((int)arg["sandwich"]);
        game.setPowerGaugeSpeed((int)arg["power"]);
        game.setEnergyMax((int)arg["energy"]);
        game.setCloudLevel((int)arg["cloud"]);
        game.setTrampoline((int)arg["trampoline"]);
        game.setPlane((int)arg["plane"]);

        player.Frames(0.5f);
        // If the first pull returns false, runs Frames(1) and pulls again at 200 and 155, the
        // defaults.
        if (!player.Pull(arg["pull"], arg["angle"]))
        {
            player.Frames(1);
            player.Pull(200, 155);
        }
        int second = 0;
        player.RunUntil(() =>
        {
            // Prints at most once per whole second, because second becomes the floor of Time.time.
            // Example: at 1.02 it prints, and the next line waits until 2.
            if (Time.time >= second + 1)
            {
                second = (int)Time.time;
                Console.WriteLine($"[{second,3}s] {player.State,-8} distance {player.Hud("TopLeftInfos/distance"),5} m  altitude {player.Hud("BottomInfos/altitude"),4} m  speed {player.Hud("BottomInfos/speed"),4} km/h  energy {player.Energy}");
            }
            return player.State == "CRASHED";
        }, 300);
        // counted is true only if the total row became active within the limit.
        bool counted = player.RunUntil(() => scene.scorePanel.Find("total").gameObject.activeSelf, 60);
        player.Frames(2.5f);
        PlayerPrefs.Save();

        Console.WriteLine();
        Console.WriteLine("Score panel");
        foreach (string line in new[] { "distance", "speed", "monsters" })
        {
            Console.WriteLine($"  {line,-9} {player.Hud("ScorePanel/" + line + "/num"),-10} coins {player.Hud("ScorePanel/" + line + "/coins"),5}"
                + (scene.scorePanel.Find(line + "/badge").gameObject.activeSelf ? "  best!" : ""));
        }
        Console.WriteLine($"  total                coins {player.Hud("ScorePanel/total/coins"),5}");
        Console.WriteLine($"Coins balance {PlayerPrefs.GetInt("userBalance", 0)} (counter shows {game.coinsText.text})");
        Console.WriteLine("Trophies " + string.Join(", ", TropheesManager.getTrophees().Select(t => t.Key + " " + t.Value)));
        if (EngineHost.Errors.Count > 0) Console.WriteLine("Engine errors: " + EngineHost.Errors.Count);
        return counted && EngineHost.Errors.Count == 0 ? 0 : 1;
    }
}
