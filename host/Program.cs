// The host: does what the engine does when it opens the game's scene (a main camera, the Game object
// with its splash child, then frames), over the stand-in engine, and reads commands on stdin.
// Its answers go to stdout (with the errors, the device's lines and the sounds the game played since
// the last command); the engine's log to stderr.
//
//   dotnet run --project host [-- <data folder>] [--server <server folder>]
//     data folder: the device's app data (else GAME_DATA_DIR, else ./game-data)
//     --server: starts the stand-in server over that folder and points the game's servers at it;
//     else GAME_SERVER=<base URL of a stand-in server> does, if set
//   dotnet run --project ../host -- --sqlite-example [<data folder>]   (from src/) the SQLite example
//
// Commands, one a line:
//   tap <name> | tap <x> <y>          tap a button by its object's name, or a screen point
//   type <name> <text>                type the text (the rest of the line) into that object's input field
//   drag <from> <to>                  each a screen point "x,y" or an object's name
//   frames <n> | wait <seconds>       advance the game
//   screen                            print the screen (texts, buttons, sprites with their rects)
//   pause | resume                    the app goes to the background / comes back
//   back                              the Android back key
//   quit                              leave the app (as the user closing it)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.Game;
using StandIns;
using StandIns.Server;
using UnityEngine;

static class Host
{
    static TextWriter answer;
    static int errorsSeen, deviceSeen, soundsSeen;

    static void Main(string[] args)
    {
        // The SQLite library's example, run as a caller does: from src/ (it reads its database from
        // there, as from the Unity project's root) over a data folder; its results go to stdout.
        if (args.Length > 0 && args[0] == "--sqlite-example")
        {
            Engine.Reset(Path.GetFullPath(args.Length > 1 ? args[1] : "game-data"));
            new BrataRen.Framework.Services.SQLite.Example.SqliteQueryExample().RunAll();
            return;
        }
        answer = Console.Out;
        Console.SetOut(Console.Error);

        int serverArg = Array.IndexOf(args, "--server");
        StandInServer server = null;
        if (serverArg >= 0)
        {
            server = StandInServer.Start(Path.GetFullPath(args[serverArg + 1]));
            Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
            Console.Error.WriteLine("[host] stand-in server " + server.BaseUrl + " over " + server.DataDir);
        }
        var positional = args.Where((a, i) => serverArg < 0 || (i != serverArg && i != serverArg + 1)).ToArray();
        string data = positional.Length > 0 ? positional[0] : Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "game-data";
        Engine.Reset(Path.GetFullPath(data));
        OpenScene();
        Engine.Until(() => UIManager.Instance != null, 30);
        Engine.Seconds(1);
        Report();
        answer.Write(Engine.Dump());

        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try { Run(words, line); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { answer.WriteLine("? " + line); }
            Report();
        }
        if (!Engine.QuitRequested) Engine.Quit();
        if (server != null) server.Dispose();
    }

    // What the game's scene holds: the main camera and the Game object with its splash.
    internal static void OpenScene()
    {
        // The app's build hands the framework the secret its backends sign their answers with.
        BrataRen.Framework.Context.Context.GetInstance().PutData(BrataRen.Framework.Core.CoreConsts.Context.NAME,
            BrataRen.Framework.Core.CoreConsts.Context.KEY__GG_API_SHARED_SECRET, StandIns.Server.StandInServer.SharedSecret, false);
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>().orthographic = true;
        camera.transform.position = new Vector3(0, 0, -10);

        var game = new GameObject("Game");
        game.SetActive(false);
        var splash = new GameObject("splash");
        splash.transform.SetParent(game.transform);
        splash.AddComponent<Canvas>();
        splash.AddComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("UI/Sprites/Splash");
        game.AddComponent<Game>().splash = splash;
        game.SetActive(true);
    }

    static void Run(string[] w, string line)
    {
        switch (w[0])
        {
            case "tap":
                if (w.Length == 3) Engine.Tap(Number(w[1]), Number(w[2]));
                else if (!Engine.Tap(w[1])) answer.WriteLine("no button " + w[1]);
                break;
            case "type":
                string text = line.TrimStart().Substring(w[0].Length).TrimStart().Substring(w[1].Length).Trim();
                if (!Engine.Type(w[1], text)) answer.WriteLine("no input field " + w[1]);
                break;
            case "drag":
                Vector2? from = Point(w[1]), to = Point(w[2]);
                if (from == null || to == null) answer.WriteLine("no object " + (from == null ? w[1] : w[2]));
                else Engine.Drag(from.Value, to.Value);
                break;
            case "frames": Engine.Frames(int.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "wait": Engine.Until(() => false, Number(w[1])); break;
            case "screen": answer.Write(Engine.Dump()); break;
            case "pause": Engine.Focus(false); Engine.Pause(true); Engine.Frame(); break;
            case "resume": Engine.Pause(false); Engine.Focus(true); Engine.Frame(); break;
            case "back": Engine.Key(KeyCode.Escape); break;
            default: answer.WriteLine("? " + string.Join(" ", w)); break;
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static Vector2? Point(string s)
    {
        var xy = s.Split(',');
        if (xy.Length == 2) return new Vector2(Number(xy[0]), Number(xy[1]));
        var go = Engine.Find(s);
        return go == null ? (Vector2?)null : Engine.ScreenCenter(go);
    }

    // The errors the game threw, what it asked of the device and the sounds it played since the last command.
    static void Report()
    {
        foreach (var e in Engine.Errors.Skip(errorsSeen)) answer.WriteLine("error " + e.GetType().Name + ": " + e.Message);
        errorsSeen = Engine.Errors.Count;
        foreach (var d in Device.Log.Skip(deviceSeen)) answer.WriteLine("device " + d);
        deviceSeen = Device.Log.Count;
        foreach (var s in Engine.Sounds.Skip(soundsSeen)) answer.WriteLine("sound " + s);
        soundsSeen = Engine.Sounds.Count;
    }
}
