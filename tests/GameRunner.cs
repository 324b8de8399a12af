using System;
using System.IO;
using Assets.Scripts.Game;
using StandIns;
using UnityEngine;

// Starts the game as the host does: the engine on a data folder, the scene's main camera and Game
// object with its splash, frames until the game has shown its UI.
public static class GameRunner
{
    public static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    public static void Start(string dataFolder)
    {
        Engine.Reset(dataFolder);
        UIManager.Instance = null;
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

        if (!Engine.Until(() => UIManager.Instance != null, 30)) throw new TimeoutException("the game showed no UI");
        Engine.Seconds(1);
    }

    // The user leaves the app, then opens it again on the same data folder.
    public static void Restart(string dataFolder)
    {
        Engine.Quit();
        Start(dataFolder);
    }
}
