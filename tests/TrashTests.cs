using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Game.Component.Pieces;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.PieceTrashService;
using StandIns;
using StandIns.Server;
using UnityEngine;
using Xunit;

// J12 (piece trash): with the game config's TrashCan on (an A/B test served by the backend
// stand-in), a piece a finger drags onto the trash button is discarded while the trash has room;
// full, a drop brings up the video placeholder, which empties it once a game.
[Collection("Engine")]
public class TrashTests
{
    static IPieceTrash Trash { get { return GameServices.GetPieceTrashService(); } }
    static int Count() { return Engine.Find("TrashButton", true).GetComponent<Animator>().GetInteger("Count"); }

    // A finger takes the piece from its slot over the trash button, on to the point if one is
    // given, and lets go.
    static void Drag(Piece piece, Vector2? on = null)
    {
        Vector2 at = Camera.main.WorldToScreenPoint(piece.transform.position);
        Engine.Press(at.x, at.y);
        foreach (var to in on == null ? new[] { TrashPoint() } : new[] { TrashPoint(), on.Value })
        {
            for (int i = 1; i <= 10; i++) { var p = Vector2.Lerp(at, to, i / 10f); Engine.Move(p.x, p.y); }
            at = to;
        }
        Engine.Release(at.x, at.y);
        Engine.Seconds(2);
    }

    static Vector2 TrashPoint() { return Engine.ScreenCenter(Engine.Find("TrashButton", true)); }

    // Runs the test on a device in the A/B test that turns the trash on: the test registers during
    // the first start, its values count from the next one.
    static void WithTheTrashOn(Action<string> test)
    {
        var data = GameRunner.NewDataFolder();
        using (var server = StandInServer.Start(data + "-server"))
        {
            File.WriteAllText(server.DataFile(ABTestBackend.TestFile), "{ \"testKey\": \"trash\", \"variants\": { \"on\": { \"TrashCan\": 1 } } }");
            Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
            try
            {
                GameRunner.Start(data);
                Engine.Until(() => GameServices.GetABTest().IsInABTest());
                GameRunner.Restart(data);
                Assert.Equal(1, GameServices.GetGameConfig().GetInt("TrashCan"));
                test(data);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                Environment.SetEnvironmentVariable(StandInServer.Setting, null);
            }
        }
    }

    [Fact]
    public void J12_DroppedPiecesFillTheTrashThenTheVideoEmptiesItAndTheCountIsKept()
    {
        WithTheTrashOn(data =>
        {
            Tap("PlayButton");
            Assert.True(Shown("TrashButton"));
            Assert.Equal(3, Trash.GetMaxSpace());

            // Each dropped piece leaves the tray and takes a place; the emptied tray deals three new ones.
            var dealt = Pieces();
            for (int used = 1; used <= 3; used++)
            {
                Drag(Pieces()[0]);
                Assert.Equal(used, Trash.GetUsedSpace());
                Assert.Equal(used < 3 ? used : -1, Count()); // full, its animation goes on to -1
                // The drop gives the UI back: the pause button, and the back key, which pauses.
                Assert.True(Shown("PauseButton"));
                Engine.Key(KeyCode.Escape);
                Engine.Seconds(1);
                Tap("ResumeButton");
            }
            Assert.Equal(3, Pieces().Length);
            Assert.DoesNotContain(Pieces(), p => dealt.Contains(p));

            // Full: the drop is refused, the piece goes back, the video placeholder shows.
            var refused = Pieces()[0];
            Drag(refused);
            Assert.Equal(3, Pieces().Length);
            Assert.Contains(refused, Pieces());
            Assert.Equal(3, Trash.GetUsedSpace());
            Assert.True(Shown("VideoPlaceHolder"));

            // Its video empties the trash and gives the board back.
            Tap("VideoPlaceHolder");
            Assert.False(Shown("VideoPlaceHolder"));
            Assert.Equal(0, Trash.GetUsedSpace());
            Drag(Pieces()[0]);
            Assert.Equal(2, Pieces().Length);
            Assert.Equal(1, Trash.GetUsedSpace());

            GameRunner.Restart(data);
            Assert.Equal(1, Trash.GetUsedSpace());
            Assert.Equal(1, Count());
        });
    }

    // The video is offered once a game: used, a trash full again is taken away; the next game
    // offers it again.
    [Fact]
    public void TheVideoEmptiesTheTrashOnceAGame()
    {
        WithTheTrashOn(data =>
        {
            Tap("PlayButton");
            Trash.UseSpace(3);
            Engine.Seconds(2);
            Drag(Pieces()[0]);
            Tap("VideoPlaceHolder");
            Assert.Equal(0, Trash.GetUsedSpace());

            Trash.UseSpace(3);
            Engine.Seconds(2);
            Assert.False(Shown("TrashButton"));
            var piece = Pieces()[0];
            Drag(piece);
            Assert.Contains(piece, Pieces());
            Assert.False(Shown("VideoPlaceHolder"));

            // The same game left and loaded again keeps it away.
            Tap("PauseButton");
            Tap("HomeButton");
            Tap("PlayButton");
            Assert.False(Shown("TrashButton"));

            Tap("PauseButton");
            Tap("RestartButton");
            Assert.True(Shown("TrashButton"));
            Drag(Pieces()[0]);
            Assert.True(Shown("VideoPlaceHolder"));
            Tap("VideoPlaceHolder");
            Assert.Equal(0, Trash.GetUsedSpace());
        });
    }

    // Only a piece let go over the trash goes in: one dragged over it and on is not discarded.
    [Fact]
    public void APieceDraggedOverTheTrashAndOnIsNotDiscarded()
    {
        WithTheTrashOn(data =>
        {
            Tap("PlayButton");
            var piece = Pieces()[0];
            Vector3 slot = piece.transform.position;
            Drag(piece, new Vector2(1000, 1560));
            Assert.Contains(piece, Pieces());
            Assert.Equal(slot, piece.transform.position);
            Assert.Equal(0, Trash.GetUsedSpace());
        });
    }

    // A drop is stored at once: the count is kept when the app is killed right after it.
    [Fact]
    public void ADropIsKeptWhenTheAppIsKilledRightAfter()
    {
        WithTheTrashOn(data =>
        {
            Tap("PlayButton");
            Drag(Pieces()[0]);
            Assert.Equal(1, Trash.GetUsedSpace());

            GameRunner.Start(data);
            Assert.Equal(1, Trash.GetUsedSpace());
        });
    }

    // With the config's default (off) there is no trash, and a piece let go where it would be goes back.
    [Fact]
    public void WithoutTheConfigThereIsNoTrash()
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        Tap("PlayButton");
        Assert.False(Shown("TrashButton"));
        var piece = Pieces()[0];
        Drag(piece);
        Assert.Contains(piece, Pieces());
        Assert.Equal(0, Trash.GetUsedSpace());
        Assert.Empty(Engine.Errors);
    }
}
