/*
 * Plays the game through the engine as a user would: starts it on a data folder, taps buttons by
 * name, and drags pieces with press, move and release at screen points computed from the world
 * positions of cells. Each J test follows one job and checks the cells (read into Filled), the
 * tray, the Score text, the sounds heard since a recorded count, and that the engine logged no
 * errors. StartWithSave and Load put an exact GameData in place, the first by saving and
 * restarting, the second by calling StartGame directly. Seeding UnityEngine.Random before a start
 * makes its draws repeat from run to run.
 */
using System;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Util;
using StandIns;
using UnityEngine;
using Xunit;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

/// <summary>
/// The Engine collection runs these tests one at a time, since they share the engine and the game's
/// static state.
/// </summary>
[Collection("Engine")]
public class GameplayTests
{
    // ---- helpers: the board on the screen, and a finger dragging a piece ----

    static PieceTray Tray() { return Engine.Find("Piece Tray").GetComponent<PieceTray>(); }
    /// <summary>
    /// Score reads the number on the screen; BoardScore reads the board's game data instead.
    /// </summary>
    static int Score() { return int.Parse(Engine.Texts()["Score"]); }
    static int BoardScore() { return TheBoard().GetGameData().StartingScore; }
    static bool SoundOn() { return GameServices.GetSettings().GetSettingBool(SettingsType.SFX); }

    static void Play()
    {
        Tap("PlayButton");
        Assert.NotNull(TheBoard());
    }

    /// <summary>
    /// A snapshot used to compare a game before and after it is left; xUnit compares the bool grid
    /// and the nested piece arrays element by element.
    /// </summary>
    static (bool[,] filled, Type[][][] pieces, int score) State()
    {
        return (Filled(), Tray().GetCurrentPieces(), Score());
    }

    static bool[,] Filled()
    {
        var cells = Cells();
        var filled = new bool[10, 10];
        // Cells are indexed row first, [y][x]; Filled is indexed [x, y], so Filled()[x, 1] reads
        // row 1.
        for (int y = 0; y < 10; y++) for (int x = 0; x < 10; x++) filled[x, y] = cells[y][x].HasBlock();
        return filled;
    }

    // The first cell, row by row from the given row, where the piece's first block can go.
    static (int x, int y) FirstFit(Piece piece, int fromRow = 0)
    {
        var cells = Cells();
        // Scans left to right from the given row down and returns the first hit, so a higher
        // fromRow keeps a placement below rows already used.
        for (int y = fromRow; y < 10; y++)
            for (int x = 0; x < 10; x++)
                if (piece.CheckAvailableByPos(cells, x, y)) return (x, y);
        throw new InvalidOperationException("the piece fits nowhere");
    }

    // Presses on the piece in its slot, drags it until its first block is over cell (x, y) and lets go.
    static void DragTo(Piece piece, int x, int y)
    {
        var cam = Camera.main;
        Vector3 from = cam.WorldToScreenPoint(piece.transform.position);
        Engine.Press(from.x, from.y);
        Engine.Frames(20);
        // The drop cell is the one under the piece's first block, so the piece's own position must
        // sit that block's offset away from the cell.
        Vector3 offset = piece.GetBlocks()[0].GetPosition() - piece.transform.position;
        // If block 0 lies one unit left of the piece's position (offset -1, 0) and the cell is at
        // (3, 4), the piece itself must go to (4, 4).
        Vector3 target = Cells()[y][x].transform.position - offset;
        // The held piece follows the finger lifted by the drag shift, its bottom half a cell above it.
        Vector3 to = cam.WorldToScreenPoint(new Vector3(target.x, target.y - TheBoard().GetDragShift() - piece.GetHeight() / 2 + .5f, 0));
        for (int i = 0; i < 30; i++) Engine.Move(to.x, to.y);
        Engine.Release(to.x, to.y);
        // A second lets the drop, any row clears and their sounds finish.
        Engine.Seconds(1);
    }

    static bool Played(string effect, int since = 0)
    {
        // Skipping the first since sounds counts only what was heard after that count was taken;
        // effect names match by case-insensitive prefix.
        return Engine.Sounds.Skip(since).Any(s => s.StartsWith(effect, StringComparison.OrdinalIgnoreCase));
    }

    // Starts the game on a fresh data folder with this game saved, as a game left by quitting.
    static void StartWithSave(GameData data)
    {
        // A first start on the empty folder brings up the game settings service that writes the
        // save.
        string folder = GameRunner.NewDataFolder();
        GameRunner.Start(folder);
        // Starting from the default data keeps everything not copied below, such as the weighted
        // piece catalogue, at its defaults.
        var save = GameServices.GetGameSettings().GetDefaultGameData();
        save.InitialBlocks = data.InitialBlocks;
        save.CurrentPieces = data.CurrentPieces;
        save.StartingScore = data.StartingScore;
        GameServices.GetGameSettings().SaveGame(save, true);
        // Restart quits and starts again on the same folder, so the save is read at start.
        GameRunner.Restart(folder);
        // A saved game opens straight onto the board, with no Play tap.
        Assert.NotNull(TheBoard());
    }

    // ---- the jobs, from the start ----

    [Fact]
    public void J2_PlayPlacesFittingPiecesAndDealsANewBatch()
    {
        UnityEngine.Random.InitState(2);
        GameRunner.Start(GameRunner.NewDataFolder());
        Assert.True(Engine.Tap("PlayButton"));
        Engine.Seconds(1);

        Assert.Equal(10, Cells().Length);
        Assert.All(Cells(), row => Assert.Equal(10, row.Length));
        Assert.Equal(3, Pieces().Length);
        Assert.Equal(0, Score());

        // A piece dragged onto free cells is placed: its blocks fill the cells, a point each.
        var first = Pieces()[0];
        // Each placed block scores one point, so the piece's block count is the score expected.
        int size = first.GetBlocks().Length;
        DragTo(first, 0, 0);
        Assert.Equal(size, Filled().Cast<bool>().Count(f => f));
        Assert.True(Cells()[0][0].HasBlock());
        Assert.Equal(size, Score());
        // A placed piece leaves the tray.
        Assert.Equal(2, Pieces().Length);

        // One dropped on those filled cells does not fit: it goes back to its slot, with the fail sound.
        var second = Pieces()[0];
        // Kept to check the rejected piece returns to exactly this slot.
        Vector3 slot = second.transform.position;
        int sounds = Engine.Sounds.Count;
        DragTo(second, 0, 0);
        Assert.True(Played("move_fail", sounds));
        Assert.Equal(2, Pieces().Length);
        // The rejected piece's slot position is unchanged after the drop.
        Assert.Equal(slot, second.transform.position);
        Assert.Equal(size, Score());

        // The other two go in; the tray then deals three new pieces.
        var rest = Pieces();
        // The running total counts only blocks, so the placements in the loop must complete no
        // row.
        int expected = size;
        for (int i = 0; i < rest.Length; i++)
        {
            expected += rest[i].GetBlocks().Length;
            // Rows 3 and 6 onwards for the two pieces keep each in its own band, below the first
            // piece.
            var at = FirstFit(rest[i], 3 * (i + 1));
            DragTo(rest[i], at.x, at.y);
        }
        Assert.Equal(expected, Score());
        Assert.Equal(3, Pieces().Length);
        // The dealt pieces are new objects, none of the ones just placed.
        Assert.DoesNotContain(Pieces(), p => p == first || rest.Contains(p));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J3_FullRowsClearWithTheirBonus()
    {
        // Rows 1, 3, 4, 6, 7 and 8 full but for column 0; the tray holds a single, a 2-long and a 3-long upright.
        StartWithSave(new GameData
        {
            InitialBlocks = Blocks((x, y) => x > 0 && new[] { 1, 3, 4, 6, 7, 8 }.Contains(y)),
            CurrentPieces = new[] { Piece(Type.Piece_1x1, "1"), Piece(Type.Piece_2x1, "1", "1"), Piece(Type.Piece_3x1, "1", "1", "1") }
        });
        var pieces = Pieces();
        // StartingScore is left unset, so the loaded game starts at 0.
        Assert.Equal(0, Score());

        int sounds = Engine.Sounds.Count;
        DragTo(pieces[0], 0, 1);
        // The single fills (0, 1) and completes row 1: 1 point for the block and 10 for one row.
        Assert.Equal(1 + 10, Score());
        Assert.True(Played("brick_explode_1", sounds));
        Assert.DoesNotContain(Enumerable.Range(0, 10), x => Filled()[x, 1]);

        DragTo(pieces[1], 0, 3);
        // The upright two fills (0, 3) and (0, 4), completing rows 3 and 4: 11 + 2 points + 30 for
        // two rows = 43.
        Assert.Equal(11 + 2 + 30, Score());
        DragTo(pieces[2], 0, 6);
        // The upright three completes rows 6, 7 and 8: 43 + 3 points + 60 for three rows = 106.
        Assert.Equal(43 + 3 + 60, Score());
        Assert.True(Played("brick_explode23", sounds));
        // Every full row was cleared, the blocks just placed in column 0 with them, so the board
        // is empty.
        Assert.Equal(0, Filled().Cast<bool>().Count(f => f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J4_GameOverShowsTheScoreKeepsTheBestAndRestarts()
    {
        // Two holes in every row and column, none next to another: the single fits, the 5-long nowhere.
        var endgame = new GameData
        {
            InitialBlocks = Blocks((x, y) => x != y && x != (y + 5) % 10),
            CurrentPieces = new[] { Piece(Type.Piece_1x1, "1"), Piece(Type.Piece_5x1, "11111"), null },
            StartingScore = 50
        };
        // Each row y has holes at x = y and x = (y + 5) % 10, five apart, so the 5-long line never
        // fits, and the single at (0, 0) leaves row 0 open at (5, 0), so no row clears: 50 + 1 =
        // 51, then no move is left.
        StartWithSave(endgame);
        int sounds = Engine.Sounds.Count;
        DragTo(Pieces()[0], 0, 0);

        Assert.True(Played("gameover_hiscore", sounds));
        Assert.True(Shown("RestartButton") && Shown("HomeButton"));
        Assert.False(Shown("ResumeButton"));
        Assert.Contains("51", Engine.Texts().Values);
        // 51 beats any earlier best on the fresh folder, hence the high-score sound and record.
        Assert.Equal(51, GameServices.GetHighScore().GetHighScore());

        // Restart deals a fresh board.
        Tap("RestartButton");
        Assert.False(Shown("RestartButton"));
        Assert.Equal(0, Filled().Cast<bool>().Count(f => f));
        Assert.Equal(3, Pieces().Length);
        Assert.Equal(0, Score());

        // Home goes to the menu, which shows the best score.
        endgame.StartingScore = 70;
        // 70 + 1 = 71 beats the earlier 51, and the menu should show it.
        StartWithSave(endgame);
        DragTo(Pieces()[0], 0, 0);
        Tap("HomeButton");
        Engine.Seconds(2);
        Assert.Null(TheBoard());
        Assert.False(Shown("RestartButton"));
        Assert.True(Shown("PlayButton"));
        Assert.Equal("71", Engine.Texts()["ScoreLabel"]);
        // A finished game leaves no save to resume.
        Assert.False(GameServices.GetGameSettings().HasSavedGame());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J5_PauseResumesRestartsGoesHomeAndTogglesSound()
    {
        UnityEngine.Random.InitState(5);
        GameRunner.Start(GameRunner.NewDataFolder());
        Play();
        var piece = Pieces()[0];
        int size = piece.GetBlocks().Length;
        DragTo(piece, 0, 0);

        Tap("PauseButton");
        Assert.True(Shown("ResumeButton") && Shown("RestartButton") && Shown("HomeButton") && Shown("SFXButton"));
        Tap("ResumeButton");
        Assert.False(Shown("ResumeButton"));
        // Resume returns to the same game, its score and its placed block unchanged.
        Assert.Equal(size, Score());
        Assert.True(Cells()[0][0].HasBlock());
        var next = Pieces()[0];
        // Row 5 and below keeps the second piece away from row 0, so no row clears and the score
        // is just the two block counts.
        var at = FirstFit(next, 5);
        DragTo(next, at.x, at.y);
        Assert.Equal(size + next.GetBlocks().Length, Score());

        Tap("PauseButton");
        Assert.True(SoundOn());
        // SFXButton flips the SFX setting each tap: on, off, on again.
        Tap("SFXButton");
        Assert.False(SoundOn());
        Tap("SFXButton");
        Assert.True(SoundOn());

        Tap("RestartButton");
        Assert.False(Shown("ResumeButton"));
        // Restart from the pause menu deals an empty board, three pieces and a score of 0.
        Assert.Equal(0, Filled().Cast<bool>().Count(f => f));
        Assert.Equal(3, Pieces().Length);
        Assert.Equal(0, Score());

        Tap("PauseButton");
        Tap("HomeButton");
        Assert.Null(TheBoard());
        Assert.True(Shown("PlayButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J6_AGameLeftByHomeOrQuitResumes()
    {
        UnityEngine.Random.InitState(6);
        string folder = GameRunner.NewDataFolder();
        GameRunner.Start(folder);
        Play();
        DragTo(Pieces()[0], 0, 0);
        var left = State();

        Tap("PauseButton");
        Tap("HomeButton");
        Assert.Null(TheBoard());
        // Play resumes the game left by Home rather than dealing a new one: same cells, pieces and
        // score.
        Play();
        var back = State();
        Assert.Equal(left.filled, back.filled);
        Assert.Equal(left.pieces, back.pieces);
        Assert.Equal(left.score, back.score);

        var piece = Pieces()[0];
        var at = FirstFit(piece, 5);
        DragTo(piece, at.x, at.y);
        left = State();
        // A further placement makes this state differ from the one resumed.
        Assert.True(left.score > back.score);

        // A quit and a new process on the same folder bring back the latest state, the board
        // opening without Play.
        GameRunner.Restart(folder);
        Assert.NotNull(TheBoard());
        back = State();
        Assert.Equal(left.filled, back.filled);
        Assert.Equal(left.pieces, back.pieces);
        Assert.Equal(left.score, back.score);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void J25_EffectsPlayOnlyWithSoundOn()
    {
        UnityEngine.Random.InitState(25);
        GameRunner.Start(GameRunner.NewDataFolder());
        Play();
        // The first deal plays the batch sound before any move.
        Assert.True(Played("new_batch"));
        int sounds = Engine.Sounds.Count;
        DragTo(Pieces()[0], 0, 0);
        Assert.True(Played("move_success", sounds));

        Tap("PauseButton");
        // Sound off from the pause menu, then back to the game.
        Tap("SFXButton");
        Tap("ResumeButton");
        sounds = Engine.Sounds.Count;
        var piece = Pieces()[0];
        DragTo(piece, 0, 0);          // does not fit: no fail sound
        var at = FirstFit(piece, 5);
        DragTo(piece, at.x, at.y);    // fits: no success sound
        // Neither the failed drop nor the fitting one added any sound.
        Assert.Equal(sounds, Engine.Sounds.Count);
        Assert.Empty(Engine.Errors);
    }

    // ---- the rules the jobs rest on (a board set up as a loaded game is) ----

    static Board Load(GameData data)
    {
        GameRunner.Start(GameRunner.NewDataFolder());
        var game = GameServices.GetGameSettings().GetDefaultGameData();
        // Null InitialBlocks keeps the default board; CurrentPieces and StartingScore are taken as
        // given, even when null or 0.
        game.InitialBlocks = data.InitialBlocks ?? game.InitialBlocks;
        game.CurrentPieces = data.CurrentPieces;
        game.StartingScore = data.StartingScore;
        // Goes straight to StartGame rather than through the Play button.
        Game.GetInstance().StartGame(null, game, false);
        Engine.Seconds(1);
        return TheBoard();
    }

    [Fact]
    public void APieceFitsOnlyWithAllItsBlocksOnFreeCells()
    {
        // The corner's first block is its top-right one: the rest reaches two cells to the left.
        Load(new GameData
        {
            InitialBlocks = new[] { new InitialBlock(Type.Piece_1x1, 5, 5) },
            CurrentPieces = new[] { Piece(Type.Piece_LongCorner, "001", "001", "111"), Piece(Type.Piece_5x1, "11111"), null }
        });
        var cells = Cells();
        var corner = Pieces()[0];
        var line = Pieces()[1];
        // The corner's blocks lie at (x, y), (x, y + 1) and (x - 2 .. x, y + 2) from its first
        // block: at (1, 0) the bottom-left block would be at x = -1, off the board.
        Assert.False(corner.CheckAvailableByPos(cells, 1, 0));
        Assert.True(corner.CheckAvailableByPos(cells, 2, 0));
        // At (9, 8) the bottom row would be row 10, past the last row 9; at (9, 7) it is row 9.
        Assert.False(corner.CheckAvailableByPos(cells, 9, 8));
        Assert.True(corner.CheckAvailableByPos(cells, 9, 7));
        Assert.False(corner.CheckAvailableByPos(cells, 7, 3));    // its bottom row would cover (5, 5)
        // The line's first block is its leftmost: at (5, 9) it covers columns 5 to 9; at (6, 9) it
        // would need column 10; at (1, 5) it covers columns 1 to 5, among them the block at (5,
        // 5).
        Assert.True(line.CheckAvailableByPos(cells, 5, 9));
        Assert.False(line.CheckAvailableByPos(cells, 6, 9));
        Assert.False(line.CheckAvailableByPos(cells, 1, 5));
    }

    [Fact]
    public void ALoadedScoreOverAThousandReportsTheMilestoneOnce()
    {
        var board = Load(new GameData { StartingScore = 1200 });
        Assert.NotNull(board);
        Assert.Equal(1200, BoardScore());
        // Loading a score of 1200 alone sets the stored milestone flag, before any move.
        Assert.True(GameServices.GetDB().GetBool("Pass1000ScoreTracked", false));
        // With no pieces given, the tray deals a full batch of three.
        Assert.Equal(3, Pieces().Length);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GenerationFollowsTheWeights()
    {
        var catalogue = new[]
        {
            new PieceData { Piece = Piece(Type.Piece_1x1, "1"), Weight = 1 },
            new PieceData { Piece = Piece(Type.Piece_2x1, "11"), Weight = 0 },
            new PieceData { Piece = Piece(Type.Piece_3x3, "111", "111", "111"), Weight = 3 },
        };
        // A fixed seed keeps the draw counts, and so the ratio below, the same on each run.
        UnityEngine.Random.InitState(7);
        var generator = new PieceGenerator(catalogue);
        var drawn = Enumerable.Range(0, 4000).Select(_ => generator.GeneratePiece()).ToList();

        // Arrays compare by reference here, so the generator hands out the catalogue's own pieces,
        // and a weight of 0 is never drawn.
        Assert.DoesNotContain(drawn, p => p == catalogue[1].Piece);
        int small = drawn.Count(p => p == catalogue[0].Piece), big = drawn.Count(p => p == catalogue[2].Piece);
        Assert.Equal(4000, small + big);
        // Weights 3 to 1 should give a ratio near 3, for example 3000 big to 1000 small; the range
        // allows for chance.
        Assert.InRange(big / (double)small, 2.6, 3.4);
    }

    [Fact]
    public void TheSaveKeepsCellsPiecesEmptySlotsAndBoardScore()
    {
        var board = Load(new GameData
        {
            InitialBlocks = new[] { new InitialBlock(Type.Piece_LongCorner, 3, 7), new InitialBlock(Type.Piece_1x1, 0, 9) },
            CurrentPieces = new[] { Piece(Type.Piece_5x1, "11111"), null, Piece(Type.Piece_ShortCorner, "10", "11") },
            StartingScore = 1234
        });
        string json = Json.Serialize(board.GetGameData());
        Assert.Contains("\"Type\":9", json);      // block kinds are kept as their numbers
        var back = Json.Deserialize<GameData>(json);

        // Both sides are put in order of X, (0, 9) before (3, 7), so the check does not depend on
        // the order the blocks are saved in.
        Assert.Equal(new[] { (Type.Piece_LongCorner, 3, 7), (Type.Piece_1x1, 0, 9) }.OrderBy(b => b.Item2),
                     back.InitialBlocks.Select(b => (b.Type, b.X, b.Y)).OrderBy(b => b.X));
        // The save carries the weighted catalogue too, unchanged from the defaults.
        Assert.Equal(GameServices.GetGameSettings().GetDefaultGameData().Pieces.Select(p => p.Weight), back.Pieces.Select(p => p.Weight));
        // The empty middle slot survives as null, keeping three slots.
        Assert.Equal(3, back.CurrentPieces.Length);
        // xUnit compares the jagged arrays cell by cell, so the piece's shape and kind are both
        // checked.
        Assert.Equal(Piece(Type.Piece_5x1, "11111"), back.CurrentPieces[0]);
        Assert.Null(back.CurrentPieces[1]);
        Assert.Equal(Piece(Type.Piece_ShortCorner, "10", "11"), back.CurrentPieces[2]);
        Assert.Equal(1234, back.StartingScore);
    }
}
