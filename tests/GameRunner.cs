using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Scripts.Game;
using StandIns;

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
}
