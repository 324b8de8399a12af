using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Pieces;
using BrataRen.Framework.Services;
using StandIns;
using UnityEngine;
using Xunit;
using Theme = BrataRen.Framework.Services.Theme.Theme;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

// J22: the first start after the update imports what the older version kept in PlayerPrefs.
[Collection("Engine")]
public class MigrationTests
{
    // Bricks of the older version as its BrickData wrote them: its rotations (five rows of five,
    // the first row lowest on the screen), '&', its colour.
    const string Line4 = "1111000000000000000000000,1000010000100001000000000&e76a82";
    const string Corner = "1000010000111000000000000,0010000100111000000000000,1110010000100000000000000,1110000100001000000000000&5cbee4";
    const string Square = "1100011000000000000000000&98dc55";

    // The keys it reads and then drops.
    static readonly string[] OldKeys = { "bestScore", "selectedTheme", "adsDeleted", "sndEnabled", "saved.game", "promoVersion" };

    static Type[][][] TrayPieces() { return Engine.Find("Piece Tray").GetComponent<PieceTray>().GetCurrentPieces(); }

    // The older version's "saved.game": the score, the grid column by column (a cell's hex colour
    // or nothing), then each brick left in the tray as "brick:rotation:x:y:z" of its place.
    static string OldSave(int score, Func<int, int, string> cell, params string[] bricks)
    {
        var cells = new List<string>();
        for (int c = 0; c < 10; c++) for (int r = 0; r < 10; r++) cells.Add(cell(c, r) ?? "");
        return score + "|" + string.Join(",", cells) + string.Concat(bricks.Select(b => "|" + b));
    }

    // Starts the game on a fresh data folder whose PlayerPrefs hold what the older version left.
    static string StartWithOldPrefs(Action write)
    {
        string folder = GameRunner.NewDataFolder();
        Engine.Reset(folder);
        write();
        PlayerPrefs.Save();
        GameRunner.Start(folder);
        return folder;
    }

    static List<(int x, int y, Type type)> Filled()
    {
        var cells = Cells();
        var filled = new List<(int, int, Type)>();
        for (int y = 0; y < 10; y++) for (int x = 0; x < 10; x++) if (cells[y][x].HasBlock()) filled.Add((x, y, cells[y][x].GetBlockType()));
        return filled;
    }

    [Fact]
    public void J22_TheFirstStartImportsTheOlderVersionsDataOnce()
    {
        string folder = StartWithOldPrefs(() =>
        {
            PlayerPrefs.SetInt("bestScore", 4321);
            PlayerPrefs.SetInt("selectedTheme", 1);
            PlayerPrefs.SetInt("adsDeleted", 1);
            PlayerPrefs.SetInt("sndEnabled", 0);
            PlayerPrefs.SetInt("promoVersion", 7);
            // The bottom row full but for its last cell; an upright 4-long and a square in the tray.
            PlayerPrefs.SetString("saved.game", OldSave(321, (c, r) => r == 9 && c < 9 ? "dc6555" : null,
                Line4 + ":1:-4.62:0:-9.5", Square + ":0:4.62:0:-9.5"));
        });

        Assert.Empty(Engine.Errors);
        Assert.Equal(4321, GameServices.GetHighScore().GetHighScore());
        Assert.Equal(Theme.NIGHT, GameServices.GetThemeService().GetCurrentTheme());
        Assert.False(GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED));
        Assert.False(GameServices.GetSettings().GetSettingBool(SettingsType.SFX));
        Assert.Equal(7, PromoManager.Version);

        // The saved game resumes: its board, its pieces, its score.
        Assert.NotNull(TheBoard());
        Assert.Equal(Enumerable.Range(0, 9).Select(x => (x, 9, Type.Piece_5x1)), Filled());
        Assert.Equal("321", Engine.Texts()["Score"]);
        var upright4 = Piece(Type.Piece_4x1, "00000", "10000", "10000", "10000", "10000");
        var square = Piece(Type.Piece_2x2, "00000", "00000", "00000", "11000", "11000");
        Assert.Equal(new[] { upright4, null, square }, TrayPieces());
        Assert.DoesNotContain(OldKeys, PlayerPrefs.HasKey);

        // What the older version might still leave is not imported again.
        Engine.Quit();
        PlayerPrefs.SetInt("bestScore", 9999);
        PlayerPrefs.SetString("saved.game", OldSave(5, (c, r) => null));
        PlayerPrefs.Save();
        GameRunner.Start(folder);

        Assert.Empty(Engine.Errors);
        Assert.Equal(4321, GameServices.GetHighScore().GetHighScore());
        Assert.Equal(Enumerable.Range(0, 9).Select(x => (x, 9, Type.Piece_5x1)), Filled());
        Assert.Equal("321", Engine.Texts()["Score"]);
        Assert.Equal(new[] { upright4, null, square }, TrayPieces());
        Assert.True(PlayerPrefs.HasKey("bestScore") && PlayerPrefs.HasKey("saved.game"));
    }

    // The older version's colours, the block type of each (as the current game names them), on
    // the board and in the tray; the later "COLORn" names on the board too.
    [Fact]
    public void OldColoursGiveTheirBlockTypesOnTheBoardAndInTheTray()
    {
        var colours = new[] { "dc6555", "e76a82", "ed954a", "ffc63e", "5cbee4", "59cb86", "98dc55", "4dd5b0", "7e8ed5" };
        var types = new[] { Type.Piece_5x1, Type.Piece_4x1, Type.Piece_3x1, Type.Piece_2x1, Type.Piece_LongCorner,
                            Type.Piece_ShortCorner, Type.Piece_2x2, Type.Piece_3x3, Type.Piece_1x1 };
        var names = new[] { Type.Piece_5x1, Type.Piece_4x1, Type.Piece_3x1, Type.Piece_2x1, Type.Piece_ShortCorner,
                            Type.Piece_1x1, Type.Piece_2x2, Type.Piece_3x3, Type.Piece_LongCorner };
        StartWithOldPrefs(() => PlayerPrefs.SetString("saved.game", OldSave(0,
            (c, r) => c == 9 ? null : r == 0 ? colours[c] : r == 2 ? "COLOR" + c : r == 4 && c < 2 ? new[] { "123456", "ffffff" }[c] : null,
            Line4 + ":0:-4.62:0:-9.5", Corner + ":0:1.2:0:-9.5", Square + ":0:4.62:0:-9.5")));

        Assert.Empty(Engine.Errors);
        var board = Filled();
        Assert.Equal(types, board.Where(b => b.y == 0).Select(b => b.type));
        Assert.Equal(names, board.Where(b => b.y == 2).Select(b => b.type));
        Assert.Equal(new[] { Type.Piece_1x1, Type.Piece_1x1 }, board.Where(b => b.y == 4).Select(b => b.type));

        var tray = TrayPieces().Select(p => p.SelectMany(row => row).Where(t => t != Type.Empty).Distinct().Single());
        Assert.Equal(new[] { Type.Piece_4x1, Type.Piece_LongCorner, Type.Piece_2x2 }, tray);
    }

    // The grid is written column by column, rows from the top; a brick keeps the rotation it had
    // (the first if that one is not there), its rows are turned to go from the top, and its place
    // in the tray (x) gives its slot.
    [Fact]
    public void TheOldGridGoesByColumnsAndBricksKeepTheirTurnAndSlot()
    {
        StartWithOldPrefs(() => PlayerPrefs.SetString("saved.game", OldSave(12, (c, r) => c == 2 && r == 7 ? "ffc63e" : null,
            Line4 + ":1:4.62:0:-9.5", Corner + ":2:1.2:0:-9.5", Square + ":5:-4.62:0:-9.5")));

        Assert.Empty(Engine.Errors);
        Assert.Equal(new[] { (2, 7, Type.Piece_2x1) }, Filled());
        Assert.Equal(new[]
        {
            Piece(Type.Piece_2x2, "00000", "00000", "00000", "11000", "11000"),
            Piece(Type.Piece_LongCorner, "00000", "00000", "10000", "10000", "11100"),
            Piece(Type.Piece_4x1, "00000", "10000", "10000", "10000", "10000"),
        }, TrayPieces());
        Assert.Equal("12", Engine.Texts()["Score"]);
    }

    // A save that cannot be read is dropped: the menu shows, the rest is still imported, once.
    [Fact]
    public void ABrokenOldSaveIsDroppedAndTheRestImported()
    {
        StartWithOldPrefs(() =>
        {
            PlayerPrefs.SetInt("bestScore", 50);
            PlayerPrefs.SetString("saved.game", "12|,,,ffc63e");
        });

        Assert.Empty(Engine.Errors);
        Assert.Null(TheBoard());
        Assert.Contains("button PlayButton\n", Engine.Dump());
        Assert.Equal("50", Engine.Texts()["ScoreLabel"]);
        Assert.False(GameServices.GetGameSettings().HasSavedGame());
        Assert.False(PlayerPrefs.HasKey("saved.game"));
        Assert.True(GameServices.GetDB().GetBool("is_old_data_migrated", false));
    }
}
