// Every test file reads GameRunner's helpers without the class's name.
global using static GameRunner;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using StandIns;
using Xunit;
using GameGrid = Assets.Scripts.Game.Component.Grid.Grid;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

// Starts the game as the host does: the engine on a data folder, the host's scene (the main camera and
// the Game object with its splash), frames until the game has shown its UI. Each start is a new process
// of the app, as on the device: the game's static state is first put back as it was when the tests loaded.
public static class GameRunner
{
    public static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    public static void Start(string dataFolder)
    {
        NewProcess(dataFolder);
        Host.OpenScene();
        if (!Engine.Until(() => UIManager.Instance != null, 30))
            throw new TimeoutException("the game showed no UI" + string.Concat(Engine.Errors.Select(e => "\n" + e)));
        Engine.Seconds(1);
    }

    // The user leaves the app, then opens it again on the same data folder.
    public static void Restart(string dataFolder)
    {
        Engine.Quit();
        Start(dataFolder);
    }

    // ---- the game's static state, as the process had it before any start ----

    static readonly List<Action> restore = new List<Action>();

    [ModuleInitializer]
    internal static void KeepInitialState()
    {
        foreach (var type in typeof(Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters && !t.Name.StartsWith("<")))
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.Name.StartsWith("<>")) continue;
                var field = f;
                if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
                {
                    if (!f.IsInitOnly) restore.Add(() => field.SetValue(null, null));
                    continue;
                }
                object value = f.GetValue(null);
                if (!f.IsInitOnly) restore.Add(() => field.SetValue(null, value));
                var dict = value as IDictionary;
                var list = value as IList;
                if (dict != null)
                {
                    var entries = dict.Keys.Cast<object>().Select(k => new DictionaryEntry(k, dict[k])).ToArray();
                    var fields = entries.Select(e => KeepFields(e.Value)).ToArray();
                    restore.Add(() =>
                    {
                        dict.Clear();
                        foreach (var e in entries) dict[e.Key] = e.Value;
                        foreach (var back in fields) back();
                    });
                }
                else if (list != null && !list.IsFixedSize)
                {
                    var items = list.Cast<object>().ToArray();
                    restore.Add(() => { list.Clear(); foreach (var item in items) list.Add(item); });
                }
            }
    }

    // The instance fields of a plain object held in a static table (e.g. a flag set at run time).
    static Action KeepFields(object o)
    {
        if (o == null || o.GetType().IsValueType || o is string || o is Delegate || o is UnityEngine.Object) return () => { };
        var fields = o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                      .Where(f => !f.IsInitOnly).Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(o))).ToArray();
        return () => { foreach (var f in fields) f.Key.SetValue(o, f.Value); };
    }

    // A new process of the app on the data folder, before its scene opens: the engine reset, the
    // game's static state (its services among it) as it was when the tests loaded.
    public static void NewProcess(string dataFolder)
    {
        Engine.Reset(dataFolder);
        foreach (var back in restore) back();
    }

    // ---- the board and the screen as the tests read and use them ----

    // A piece as the game holds it: five rows of five, from the top; '1' a block of that kind.
    public static Type[][] Piece(Type type, params string[] rows)
    {
        var piece = new Type[5][];
        for (int y = 0; y < 5; y++)
        {
            piece[y] = new Type[5];
            for (int x = 0; y < rows.Length && x < rows[y].Length; x++)
                piece[y][x] = rows[y][x] == '1' ? type : Type.Empty;
        }
        return piece;
    }

    // The cells (x, y) of a board where the condition holds, each with a block.
    public static InitialBlock[] Blocks(Func<int, int, bool> filled)
    {
        var blocks = new List<InitialBlock>();
        for (int y = 0; y < 10; y++) for (int x = 0; x < 10; x++) if (filled(x, y)) blocks.Add(new InitialBlock(Type.Piece_2x2, x, y));
        return blocks.ToArray();
    }

    public static Board TheBoard() { var go = Engine.Find("Board"); return go == null ? null : go.GetComponent<Board>(); }
    public static GridBlock[][] Cells() { return Engine.Find("Base Container").GetComponent<GameGrid>().GetGridBlocks(); }
    public static Piece[] Pieces() { return Engine.Find("Piece Tray").GetComponent<PieceTray>().GetCurrentPieceObjects().Where(p => p != null).ToArray(); }
    // Whether the button shows and can be pressed.
    public static bool Shown(string button) { return Engine.Dump().Split('\n').Contains("button " + button); }
    public static string Text(string name) { string t; return Engine.Texts().TryGetValue(name, out t) ? t : null; }

    // A finger taps the button; a second goes by.
    public static void Tap(string button)
    {
        Assert.True(Engine.Tap(button), button + " is not on the screen");
        Engine.Seconds(1);
    }

    // What the controller does when a held piece is let go over cell (x, y) and fits there.
    public static void Drop(Piece piece, int x, int y)
    {
        Assert.True(piece.CheckAvailableByPos(Cells(), x, y, true));
        piece.Place();
        TheBoard().OnPiecePlaced();
        Engine.Seconds(1);
    }
}
