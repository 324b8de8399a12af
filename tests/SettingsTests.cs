using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services;
using StandIns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

// J11 (settings menu), J13 (score picture), J21 (leaderboard and achievements), J24 (rate and back
// key), from the host's side: buttons tapped, keys pressed, pieces dragged.
[Collection("Engine")]
public class SettingsTests
{
    // ---- helpers ----

    // A board filled as a chequerboard: no two free cells touch, so no line is full.
    static readonly (int X, int Y)[] Chequer =
        Enumerable.Range(0, 100).Select(i => (X: i % 10, Y: i / 10)).Where(c => (c.X + c.Y) % 2 == 1).ToArray();

    // The game the player left: the chequerboard at that score, and in the tray a single block,
    // which fits any free cell, and a domino, which fits none.
    static void LeaveGame(int score)
    {
        var game = GameServices.GetGameSettings().GetDefaultGameData();
        game.InitialBlocks = Chequer.Select(c => new InitialBlock(Type.Piece_3x3, c.X, c.Y)).ToArray();
        game.CurrentPieces = new[] { Piece(Type.Piece_1x1, "1"), Piece(Type.Piece_2x1, "11"), null };
        game.StartingScore = score;
        GameServices.GetGameSettings().SaveGame(game);
    }

    // Reopens the left game and drops the single block on the free top-left cell: the game is over.
    static void PlayLastMove(string data)
    {
        GameRunner.Restart(data);
        var cam = Camera.main;
        var piece = Engine.FindAll("Piece").First();
        var cell = Engine.FindAll("GridBlock").First();
        // The held piece floats above the finger by the board's drag shift.
        var board = Assets.Scripts.Game.Game.GetInstance().GetCurrentBoard();
        Vector2 from = cam.WorldToScreenPoint(piece.transform.position);
        Vector2 to = cam.WorldToScreenPoint(cell.transform.position - new Vector3(0, board.GetDragShift(), 0));
        Engine.Press(from.x, from.y);
        for (int i = 0; i < 30; i++) Engine.Move(to.x, to.y);
        Engine.Release(to.x, to.y);
        Engine.Seconds(3);
    }

    static List<string> Log(Action action)
    {
        var lines = new List<string>();
        Application.LogCallback keep = (line, stack, type) => lines.Add(line);
        Application.logMessageReceived += keep;
        try { action(); }
        finally { Application.logMessageReceived -= keep; }
        return lines;
    }

    static string[] Urls()
    {
        return Device.Intents.Where(i => i.Action == "android.intent.action.VIEW").Select(i => i.Data).ToArray();
    }

    static bool PauseShown()
    {
        return GameOverPanel.Instance.isShown && GameOverPanel.Instance.currentType == GameOverPanel.GameOverPanelType.PAUSE;
    }

    static void Back()
    {
        Engine.Key(KeyCode.Escape);
        Engine.Seconds(0.5f);
    }

    // ---- the jobs ----

    [Fact]
    public void J11_EachSettingsButtonDoesItsPart()
    {
        var data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        Assert.True(Engine.Tap("SettingsButton"));
        Engine.Seconds(0.5f);

        // Sound off: the effects keep silent, and it stays off on the next start.
        Assert.True(Engine.Tap("SFXButton"));
        Assert.Contains("image  DisabledIcon", Engine.Dump());
        Engine.Sounds.Clear();
        Device.Clear();
        Assert.True(Engine.Tap("FeedbackButton"));
        Assert.Empty(Engine.Sounds);
        string user = GameServices.GetUserService().GetUserID();
        Assert.False(string.IsNullOrEmpty(user));
        Assert.Equal(new[] { "mailto:support@mail.example?subject=Support%20request&body=UserID:%20" + user + "%0A%0APlease%20describe%20your%20problem%20here." }, Urls());

        GameRunner.Restart(data);
        Assert.False(SettingsPanel.SND_ENABLED);
        Assert.True(Engine.Tap("SettingsButton"));
        Engine.Seconds(0.5f);
        Assert.Contains("image  DisabledIcon", Engine.Dump());
        Assert.True(Engine.Tap("SFXButton"));
        Assert.True(SettingsPanel.SND_ENABLED);
        Engine.Sounds.Clear();

        // Credits: the credits text scrolls over the backdrop until closed.
        Assert.True(Engine.Tap("CreditsButton"));
        Assert.Contains("CLICK", Engine.Sounds);
        Engine.Seconds(0.5f);
        Assert.Equal("Thanks for playing!\nMade with care by a small team.", Engine.Texts()["Label"]);
        Assert.True(Engine.Tap("CloseButton"));
        Engine.Seconds(0.5f);
        Assert.False(UIManager.Instance.creditsPanel.gameObject.activeSelf);

        // Facebook and Twitter: the app link, then (no app took it) the web page.
        Device.Clear();
        Assert.True(Engine.Tap("FacebookButton"));
        Assert.True(Engine.Tap("TwitterButton"));
        Engine.Seconds(0.5f);
        Assert.Equal(new[] { "fb://page/YOUR_FACEBOOK_PAGE_ID", "https://facebook.example/YOUR_FACEBOOK_PAGE",
                             "twitter://user?screen_name=YOUR_TWITTER_NAME", "https://twitter.example/YOUR_TWITTER_NAME" }, Urls());

        // Leaderboard: the games service shows it.
        var log = Log(() => Assert.True(Engine.Tap("LeaderboardButton")));
        Assert.Contains("[PlayGames] leaderboard YOUR_LEADERBOARD_ID: you 0", log);

        // Privacy settings: the data-policy service shows its dialog (J18).
        Assert.True(Engine.Tap("PrivacySettingsButton"));
        Engine.Seconds(0.5f);
        Assert.NotNull(Engine.Find("PrivacySettingsDialog"));

        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J13_GameOverBuildsTheFinalBoardOffScreenAndSharesItsPicture()
    {
        var data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        LeaveGame(1234);

        // What the off-screen camera has in view each time it renders.
        string score = null;
        string[] blocks = null;
        int width = 0, height = 0;
        Camera.CameraCallback seen = cam =>
        {
            if (cam.targetTexture == null) return;
            var root = cam.transform.parent;
            score = root.GetComponentsInChildren<Text>().Single(t => t.name == "ScoreLabel").text;
            blocks = root.GetComponentsInChildren<SpriteRenderer>().Where(r => r.name.StartsWith("Screenshot_Grid_") && r.sprite != null)
                         .Select(r => r.name.Substring("Screenshot_Grid_".Length)).OrderBy(n => n).ToArray();
            width = cam.targetTexture.width;
            height = cam.targetTexture.height;
        };
        Camera.onPostRender += seen;
        try { PlayLastMove(data); }
        finally { Camera.onPostRender -= seen; }

        Assert.True(GameOverPanel.Instance.isShown);
        Assert.Equal(GameOverPanel.GameOverPanelType.OVER, GameOverPanel.Instance.currentType);
        Assert.Equal("1235", score);
        var final = Chequer.Concat(new[] { (X: 0, Y: 0) }).Select(c => c.X + "x" + c.Y).OrderBy(n => n).ToArray();
        Assert.Equal(final, blocks);
        Assert.Equal((575, 300), (width, height));
        Assert.Equal((575, 300), (GameOverPanel.Instance.ShareImage.sprite.texture.width, GameOverPanel.Instance.ShareImage.sprite.texture.height));
        // The off-screen scene is gone once the picture is taken.
        Assert.Null(Engine.Find("Screenshot Root", true));

        Device.Clear();
        Assert.True(Engine.Tap("SharePictureButton"));
        var share = Device.Intents.Single();
        Assert.Equal("android.intent.action.SEND", share.Action);
        Assert.Equal("image/*", share.Type);
        Assert.Equal("Beat my score!", share.Extras["android.intent.extra.TEXT"]);
        string stream = share.Extras["android.intent.extra.STREAM"];
        Assert.StartsWith("file://" + data, stream);
        string file = stream.Substring("file://".Length);
        Assert.Matches(@"screenshot-\d{14}\.png$", file);
        byte[] png = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, png.Take(8).ToArray());
        var picture = new Texture2D(1, 1);
        Assert.True(picture.LoadImage(png));
        Assert.Equal((575, 300), (picture.width, picture.height));

        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J21_SignsInPostsTheBestScoreAndTheAchievementReachedAndShowsTheLeaderboard()
    {
        var data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        LeaveGame(799);
        Assert.True(Social.localUser.authenticated);

        var log = Log(() => PlayLastMove(data));
        Assert.True(Social.localUser.authenticated);
        Assert.Contains("[PlayGames] progress YOUR_ACHIEVEMENT_ID_1 100", log);
        Assert.DoesNotContain(log, l => l.StartsWith("[PlayGames] progress YOUR_ACHIEVEMENT_ID_2"));
        Assert.Contains("[PlayGames] score YOUR_LEADERBOARD_ID 800", log);
        Assert.Equal(800, GameServices.GetHighScore().GetHighScore());

        Back();   // home from the game over
        Engine.Seconds(1);
        Assert.True(Engine.Tap("SettingsButton"));
        Engine.Seconds(0.5f);
        log = Log(() => Assert.True(Engine.Tap("LeaderboardButton")));
        Assert.Contains("[PlayGames] leaderboard YOUR_LEADERBOARD_ID: you 800", log);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J24_RateOpensTheStorePageAndBackPausesAndResumesAGame()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        Device.Clear();
        Assert.True(Engine.Tap("RateButton"));
        Assert.Equal(new[] { "market://details?id=YOUR_ANDROID_APP_ID" }, Urls());
        Engine.Seconds(0.5f);   // the menu takes no second tap within 0.2 s

        Assert.True(Engine.Tap("PlayButton"));
        Engine.Seconds(1);
        Back();
        Assert.True(PauseShown());
        Assert.Contains("button ResumeButton\n", Engine.Dump());
        Back();
        Assert.False(GameOverPanel.Instance.isShown);
        Assert.NotNull(Assets.Scripts.Game.Game.GetInstance().GetCurrentBoard());
        Assert.Empty(Engine.Errors);
    }

    // ---- the rules ----

    // The app link is tried first; a social app that takes it moves the player out of the game (the
    // app pauses), and then no web page opens as well.
    [Fact]
    public void SocialLinkOpensNoWebPageWhenTheAppTakesIt()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        Assert.True(Engine.Tap("SettingsButton"));
        Engine.Seconds(0.5f);
        Device.Clear();
        Assert.True(Engine.Tap("FacebookButton"));
        Assert.True(Engine.Until(() => Urls().Length > 0, 1));
        Engine.Pause(true);
        Engine.Frames(3);
        Engine.Pause(false);
        Engine.Seconds(0.5f);
        Assert.Equal(new[] { "fb://page/YOUR_FACEBOOK_PAGE_ID" }, Urls());
    }

    // Progress is posted when a score update crosses a threshold the best score has not reached; it
    // unlocks each achievement whose threshold the score has reached.
    [Fact]
    public void AchievementsFollowTheThresholds()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        Func<int[], string[]> posted = scores =>
            Log(() => { foreach (int s in scores) UIBridge.PublishEvent(GameEvent.ScoreUpdate, new Dictionary<string, object> { { "score", s } }); })
               .Where(l => l.StartsWith("[PlayGames] progress ")).Select(l => l.Split(' ')[2].Replace("YOUR_ACHIEVEMENT_ID_", "")).ToArray();

        Assert.Empty(posted(new[] { 0, 799 }));
        Assert.Equal(new[] { "1" }, posted(new[] { 800 }));
        Assert.Empty(posted(new[] { 1999 }));
        Assert.Equal(new[] { "1", "2" }, posted(new[] { 2000 }));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, posted(new[] { 0, 99999 }));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, posted(new[] { 100000 }));

        // With a best of 2500, crossing 800 and 2000 again posts nothing; 5000 does.
        GameServices.GetHighScore().NewScore(2500);
        Assert.Empty(posted(new[] { 0, 2100 }));
        Assert.Equal(new[] { "1", "2", "3" }, posted(new[] { 5000 }));
    }

    // Back closes what was opened last: the theme browser over the pause panel, then the pause
    // panel; with nothing open in a game it pauses; the game-over panel goes home; a popup over the
    // main menu closes; on the bare main menu nothing happens. A second press within 0.3 s is ignored.
    [Fact]
    public void BackClosesPopupsInOrder()
    {
        var data = GameRunner.NewDataFolder();
        GameRunner.Start(data);
        Back();
        Assert.True(UIManager.Instance.MainMenuContainer.activeSelf);
        Assert.False(GameOverPanel.Instance.isShown);

        Assert.True(Engine.Tap("RemoveAdsButton"));
        Engine.Seconds(0.5f);
        Assert.True(BuyLivesPanel.Instance.isShown);
        Back();
        Assert.False(BuyLivesPanel.Instance.isShown);

        Assert.True(Engine.Tap("PlayButton"));
        Engine.Seconds(1);
        Assert.True(Engine.Tap("PauseButton"));
        Engine.Seconds(0.5f);
        Assert.True(Engine.Tap("ThemeButton"));
        Engine.Seconds(0.5f);
        Assert.True(ThemeBrowser.Instance.isShown);
        Back();
        Assert.False(ThemeBrowser.Instance.isShown);
        Assert.True(PauseShown());
        Back();
        Assert.False(GameOverPanel.Instance.isShown);
        Engine.Key(KeyCode.Escape);
        Engine.Key(KeyCode.Escape);
        Engine.Seconds(0.5f);
        Assert.True(PauseShown());

        Assert.True(Engine.Tap("HomeButton"));
        Engine.Seconds(1);
        LeaveGame(0);
        PlayLastMove(data);
        Assert.True(GameOverPanel.Instance.isShown);
        Back();
        Assert.True(UIManager.Instance.MainMenuContainer.activeSelf);
        Assert.Null(Assets.Scripts.Game.Game.GetInstance().GetCurrentBoard());
        Assert.Empty(Engine.Errors);
    }
}
