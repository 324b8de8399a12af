// Stand-in for the engine's assets: Resources.Load reads the build output's Resources/ folder (copied
// from src/Assets/Resources by src/Game.csproj; the environment variable GAME_RESOURCES may name
// another): a prefab from <path>.json (the plain form read by StandIns.Prefabs), a TextAsset from a
// text file, a Texture2D or Sprite from a PNG/JPG. Art that is not there (sprites, textures, audio,
// fonts, materials) loads as a blank placeholder named after the path. Loads are cached, as the
// engine keeps loaded assets. TextAsset, ScriptableObject, JsonUtility are here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StandIns;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };

        static Resources() { Engine.Resetting += () => cache.Clear(); }

        internal static string Folder
        {
            get { return Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object found;
            if (cache.TryGetValue(key, out found)) return found;
            found = Find(path, type);
            if (found != null) cache[key] = found;
            return found;
        }

        /// <summary>
        /// Unloads nothing and leaves the cache as it is, unlike Unity, which frees assets no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        static Object Find(string path, Type type)
        {
            string file = Path.Combine(Folder, path);
            string name = Path.GetFileName(path);
            bool prefab = File.Exists(file + ".json") && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type));
            if (prefab)
            {
                var go = Prefabs.Load(file + ".json", name);
                return type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string text = textExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                if (text != null) return new TextAsset(File.ReadAllBytes(text)) { name = name };
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                string image = new[] { ".png", ".jpg", ".jpeg" }.Select(e => file + e).FirstOrDefault(File.Exists);
                if (image != null)
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    if (tex.LoadImage(File.ReadAllBytes(image)))
                        return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
                }
            }
            // With no type given, image files are never looked for, so Load(path) of a texture
            // gives null here, while Unity returns the asset found at the path.
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            // A texture, sprite or other asset that is not there gives a blank placeholder here,
            // while Unity's Resources.Load gives null.
            return Prefabs.Placeholder(type, name);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            var awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // Only Awake is called; Unity also calls OnEnable on a newly created ScriptableObject.
            if (awake != null) awake.Invoke(so, null);
            return so;
        }
    }

    // The engine's JSON: the fields it serializes (public or [SerializeField]), no properties.
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
                return fields;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { }

    // One scene, the one the host builds; none other is loaded.
    public static class SceneManager
    {
        /// <summary>
        /// Never raised here, as no other scene is ever made active.
        /// </summary>
        public static event Events.UnityAction<Scene, Scene> activeSceneChanged;
    }
}
