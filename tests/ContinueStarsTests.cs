using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using StandIns;
using StandIns.Server;
using UnityEngine;
using Xunit;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

// J7 (continue after a loss) and J8 (stars), from the start as the host runs the game, with the star
// system and the rewarded continue switched on as the game does it: an A/B test from the backend.
[Collection("Engine")]
public class ContinueStarsTests : IDisposable
{
    readonly StandInServer server;

    public ContinueStarsTests()
    {
        server = StandInServer.Start(GameRunner.NewDataFolder() + "-server");
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
        server.Dispose();
    }

    // ---- helpers ----

    const string Stars = "{ \"StarSystemEnabled\": 1, \"RewardedContinue_key\": \"rewardedCheckmark\" }";

    // A player on a fresh device joins the backend's test on a first start; its values count from
    // the next start.
    string Join(string variant)
    {
        File.WriteAllText(server.DataFile(ABTestBackend.TestFile), "{ \"testKey\": \"continue\", \"variants\": { \"v\": " + variant + " } }");
        string folder = GameRunner.NewDataFolder();
        GameRunner.Start(folder);
        Assert.True(Engine.Until(() => GameServices.GetABTest().IsInABTest(), 10));
        return folder;
    }

    // The next start goes on with this game, as with a game left by quitting.
    static void RestartWithSave(string folder, InitialBlock[] blocks, Type[][][] pieces, int score, bool usedContinue = false)
    {
        var save = GameServices.GetGameSettings().GetDefaultGameData();
        save.InitialBlocks = blocks;
        save.CurrentPieces = pieces;
        save.StartingScore = score;
        save.UsedRvContinue = usedContinue;
        GameServices.GetGameSettings().SaveGame(save, true);
        GameRunner.Restart(folder);
        Assert.NotNull(TheBoard());
    }

    static bool[] Filled() { return Cells().SelectMany(row => row.Select(c => c.HasBlock())).ToArray(); }
    static string Screen() { return GameServices.GetGameScreenDataProvider().GetCurrentScreenName(); }

    static bool Fits(Piece piece)
    {
        var cells = Cells();
        return Enumerable.Range(0, 100).Any(i => piece.CheckAvailableByPos(cells, i % 10, i / 10));
    }

    // Two holes apart in every row and column (80 cells): the single fits, the 5-long nowhere.
    static readonly InitialBlock[] TwoHolesARow = Blocks((x, y) => x != y && x != (y + 5) % 10);
    static Type[][][] SingleAndLine() { return new[] { Piece(Type.Piece_1x1, "1"), Piece(Type.Piece_5x1, "11111"), null }; }

    static int rewards;

    static void CountRewards()
    {
        rewards = 0;
        GameServices.GetAdvertising().AddListener(AdEvent.REWARDED_REWARD_RECEIVED, (e, d) => rewards++);
    }

    // ---- the jobs, from the start ----

    [Fact]
    public void J7_ALostGameOffersTheContinueWhichFlipsTheBoardAndDealsPiecesThatFit()
    {
        string folder = Join(Stars);
        RestartWithSave(folder, TwoHolesARow, SingleAndLine(), 300);
        CountRewards();
        Drop(Pieces()[0], 0, 0);

        // Lost with 81 cells filled and 301 points: the continue is offered, not the game over.
        bool[] lost = Filled();
        Assert.Equal(81, lost.Count(f => f));
        Assert.True(Shown("ConfirmButton") && Shown("BackButton"));
        Assert.Equal("Continue?", Text("TextShort"));
        Assert.False(Shown("RestartButton"));

        // Accepted: the video plays, every cell flips, three new pieces that fit, the game goes on.
        Tap("ConfirmButton");
        Engine.Seconds(3);
        Assert.Equal(1, rewards);
        Assert.Equal(lost.Select(f => !f), Filled());
        Assert.Equal(3, Pieces().Length);
        Assert.All(Pieces(), p => Assert.True(Fits(p)));
        Assert.True(TheBoard().InProgress());
        Assert.False(Shown("ConfirmButton") || Shown("RestartButton"));
        Assert.Equal("301", Text("Score"));
        Assert.Empty(Engine.Errors);

        // Declined (another game): the game over shows, once.
        folder = Join(Stars);
        RestartWithSave(folder, TwoHolesARow, SingleAndLine(), 300);
        Drop(Pieces()[0], 0, 0);
        Tap("BackButton");
        Assert.False(Shown("ConfirmButton"));
        Assert.True(Shown("RestartButton") && Shown("HomeButton"));
        Assert.Contains("301", Engine.Texts().Values);
        Assert.False(TheBoard().InProgress());
        Assert.False(GameServices.GetGameSettings().HasSavedGame());
        Assert.Equal("game_over_popup", Screen());
        Tap("RestartButton");
        Assert.False(Shown("RestartButton"));
        Assert.Equal("game_screen", Screen());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J8_StarsGrowWithScoreAndWithARewardedVideoFromTheMenuAndFromGameOverAndAreKept()
    {
        string folder = Join(Stars);
        GameRunner.Restart(folder);
        Assert.Equal("0", Text("StarLabel"));

        // A rewarded video from the menu: the configured reward.
        Tap("RewardedVideoButton");
        Assert.Equal("15", Text("StarLabel"));

        // A hundred points passed in a game: one star.
        RestartWithSave(folder, TwoHolesARow, SingleAndLine(), 99);
        Assert.Equal("15", Text("StarLabel"));
        Drop(Pieces()[0], 0, 0);
        Assert.Equal("16", Text("StarLabel"));

        // Lost under 300 points: the game over, where a rewarded video gives the reward again; its
        // stars fly from the game over's video button.
        Assert.True(Shown("RestartButton"));
        Assert.Equal("16", Text("GameoverStar"));
        Engine.Seconds(2);    // the score's star has landed
        var button = GameOverPanel.Instance.RewardedVideoButton.transform.position;
        Assert.True(Engine.Tap("RewardedVideoButton"));
        Engine.Frames(3);
        var stars = Engine.FindAll("StarAnimation(Clone)").Select(a => a.transform.Find("Star")).ToArray();
        Assert.Equal(3, stars.Length);
        Assert.All(stars, star => Assert.Equal(button, star.position));
        Engine.Seconds(2);
        Assert.Equal("31", Text("GameoverStar"));

        // Kept across starts.
        GameRunner.Restart(folder);
        Assert.Equal("31", Text("StarLabel"));
        Assert.Empty(Engine.Errors);
    }

    // ---- the rules the jobs rest on ----

    // Every other cell filled (50%), but for the corner: a single fills it, then no two free cells touch.
    static readonly InitialBlock[] Checkerboard = Blocks((x, y) => (x + y) % 2 == 0 && (x, y) != (0, 0));
    static Type[][][] SingleAndTwos() { return new[] { Piece(Type.Piece_1x1, "1"), Piece(Type.Piece_2x1, "11"), Piece(Type.Piece_2x1, "1", "1") }; }

    // Whether a loss with this game (a single into the corner, then nothing fits) brings the continue.
    static bool ContinueOffered(string folder, InitialBlock[] blocks, Type[][][] pieces, int score, bool usedContinue = false)
    {
        RestartWithSave(folder, blocks, pieces, score, usedContinue);
        Drop(Pieces()[0], 0, 0);
        Assert.NotEqual(Shown("ConfirmButton"), Shown("RestartButton"));
        return Shown("ConfirmButton");
    }

    [Fact]
    public void TheContinueNeedsAHalfFullBoardAnd300PointsOncePerGame()
    {
        string folder = Join(Stars);
        // 49% filled: a free run of three in the top row, too short for the 5-longs.
        var fewer = Blocks((x, y) => (x + y) % 2 == 0 && (x, y) != (0, 0) && (x, y) != (2, 0));
        Assert.False(ContinueOffered(folder, fewer, new[] { Piece(Type.Piece_1x1, "1"), Piece(Type.Piece_5x1, "11111"), Piece(Type.Piece_5x1, "1", "1", "1", "1", "1") }, 299));
        Assert.False(ContinueOffered(folder, Checkerboard, SingleAndTwos(), 298));
        // The continue used earlier in this game is kept in its save.
        Assert.False(ContinueOffered(folder, Checkerboard, SingleAndTwos(), 299, usedContinue: true));

        // Just enough: half the board, 300 points. After the flip the old pieces still fit nowhere;
        // the new ones do, and the game goes on.
        Assert.True(ContinueOffered(folder, Checkerboard, SingleAndTwos(), 299));
        Tap("ConfirmButton");
        Engine.Seconds(3);
        Assert.Equal(Enumerable.Range(0, 100).Select(i => (i % 10 + i / 10) % 2 == 1), Filled());
        Assert.Equal(3, Pieces().Length);
        Assert.All(Pieces(), p => Assert.True(Fits(p)));
        Assert.True(TheBoard().InProgress());
        Assert.False(Shown("RestartButton"));
        Assert.Empty(Engine.Errors);
    }

    // Back over the offer opens the pause panel; a restart from there leaves the offer over a new,
    // empty board, whose flip fills every line: they are cleared before pieces are dealt.
    [Fact]
    public void AContinueWhoseFlipFillsLinesClearsThemBeforeDealing()
    {
        string folder = Join(Stars);
        Assert.True(ContinueOffered(folder, Checkerboard, SingleAndTwos(), 299));
        Engine.Key(KeyCode.Escape);
        Engine.Seconds(1);
        Tap("RestartButton");
        Assert.All(Filled(), f => Assert.False(f));
        Tap("ConfirmButton");
        Engine.Seconds(3);
        Assert.All(Filled(), f => Assert.False(f));
        Assert.Equal(3, Pieces().Length);
        Assert.True(TheBoard().InProgress());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheContinueComesWithTheStarSystemAndItsTestsVariant()
    {
        // The play-button variant: the longer text and the video icon.
        string folder = Join("{ \"StarSystemEnabled\": 1, \"RewardedContinue_key\": \"rewardedPlaybutton\" }");
        Assert.True(ContinueOffered(folder, Checkerboard, SingleAndTwos(), 299));
        Assert.NotNull(Text("TextLong"));
        Assert.Null(Text("TextShort"));
        Assert.Contains("image  VideoIcon", Engine.Dump());

        // Without the star system the panel never gets the board nor the video's reward: a loss
        // that meets every other condition, with a video ready, ends the game.
        folder = Join("{ \"StarSystemEnabled\": 0, \"RewardedContinue_key\": \"rewardedCheckmark\" }");
        GameRunner.Restart(folder);
        Assert.True(GameServices.GetAdvertising().CanShowRewardedVideo("REWARDED_VID"));
        var game = GameServices.GetGameSettings().GetDefaultGameData();
        game.InitialBlocks = Checkerboard;
        game.CurrentPieces = SingleAndTwos();
        game.StartingScore = 299;
        Game.GetInstance().StartGame(null, game, false);
        Engine.Seconds(1);
        Drop(Pieces()[0], 0, 0);
        Assert.False(Shown("ConfirmButton"));
        Assert.True(Shown("RestartButton"));
        Assert.False(TheBoard().InProgress());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AStarForEachHundredPointsPassedNoneForALoadedScore()
    {
        string folder = Join(Stars);
        // Rows 0-2 and columns 0-2 full but for the 3x3 corner: six lines at once.
        RestartWithSave(folder, Blocks((x, y) => (x < 3) != (y < 3)),
                        new[] { Piece(Type.Piece_3x3, "111", "111", "111"), Piece(Type.Piece_1x1, "1"), null }, 195);
        Assert.Equal("0", Text("StarLabel"));
        Drop(Pieces()[0], 0, 0);
        // 195 + 9 + 60 + 150 = 414: past 200, 300 and 400; more than four lines sound the biggest explosion.
        Assert.Equal("414", Text("Score"));
        Assert.Contains(Engine.Sounds, s => s.StartsWith("brick_explode_5", StringComparison.OrdinalIgnoreCase));
        Assert.Equal("3", Text("StarLabel"));

        // A game left for the menu and resumed goes on counting its stars (the per-game count the
        // game's end reports stays in the database for the resume).
        for (int left = 1; left <= 2; left++)
        {
            Tap("PauseButton");
            Tap("HomeButton");
            Tap("PlayButton");
        }
        Assert.Equal("414", Text("Score"));
        Assert.True(Engine.Until(() => AnalyticsBackend.Received(server).Count(e => (string)e["name"] == "backtomenu") == 2, 10));
        Assert.All(AnalyticsBackend.Received(server).Where(e => (string)e["name"] == "backtomenu"),
                   e => Assert.Equal("3", (string)e["params"]["star_earn"]));
        Assert.Empty(Engine.Errors);
    }
}
