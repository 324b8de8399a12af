// The stand-in engine's prefab loader: the plain form of the prefabs the game loads, one JSON file
// per prefab, src/Assets/Resources/<path>.json, read by Resources.Load("<path>"). The format:
//
//   { "name": "Canvas",                 the object's name (the root's defaults to the file's name)
//     "active": true,                   activeSelf (default true); "tag", "layer" likewise
//     "position": [0, 0, 0], "rotation": [0, 0, 0], "scale": [1, 1, 1],      local; rotation in Euler degrees
//     "anchorMin": [0, 0], "anchorMax": [1, 1], "pivot": [0.5, 0.5],          any of these (or "rect": true)
//     "sizeDelta": [0, 0], "anchoredPosition": [0, 0],                        makes the transform a RectTransform
//     "components": [
//       { "type": "UnityEngine.UI.Button",            a type's full name (or its name, if unique)
//         "enabled": true,                            Behaviour.enabled (default true)
//         "fields": {                                 fields (any access) or settable properties, by name:
//           "interactable": false,                    numbers, strings, bools, enums (by name or value)
//           "color": "#FF8800" or [1, 0.5, 0, 1],     Color/Color32; vectors and Rect as number arrays
//           "label": "Panel/Label",                   an object of this prefab by path from its root ("" is the
//           "score": "Panel/Score:UnityEngine.UI.Text",   root); as a component, the field's type or the named one
//           "theme": "@Themes/Theme_Blue",            another prefab or asset, by its Resources path
//           "items": ["A", "B"],                      arrays and lists; [Serializable] classes as objects
//           "onClick": [ { "target": "Panel:UIManager", "method": "OnPlay", "arg": 1 } ]   a UnityEvent's calls
//         } } ],
//     "children": [ { ...the same form... } ] }
//
// As the engine deserializes them, the game's components get empty arrays/lists and strings, and new
// [Serializable] objects, where the file gives none; and each serialized field of a UnityEngine.Object
// type still null gets a blank placeholder of its type named after the field: an asset (sprite,
// texture, clip, font, material ...), or for a GameObject or component an inactive child object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIns
{
    public static class Prefabs
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly string[] rectKeys = { "rect", "anchorMin", "anchorMax", "pivot", "sizeDelta", "anchoredPosition" };
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Load(string file, string name)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var built = new List<KeyValuePair<JObject, Component>>();
            var root = Build(json, null, name, built);
            foreach (var pair in built)
            {
                var fields = pair.Key["fields"] as JObject;
                if (fields != null) foreach (var f in fields.Properties()) Set(pair.Value, f.Name, f.Value, root);
            }
            foreach (var go in GameObject.Walk(root.transform, true).ToArray())
                foreach (var c in go.components.ToArray()) FillBlanks(c, go);
            return root;
        }

        static GameObject Build(JObject spec, GameObject parent, string defaultName, List<KeyValuePair<JObject, Component>> built)
        {
            bool rect = rectKeys.Any(k => spec[k] != null);
            var go = new GameObject((string)spec["name"] ?? defaultName, true, rect);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (spec["active"] != null) go.activeSelfFlag = (bool)spec["active"];
            if (spec["tag"] != null) go.tag = (string)spec["tag"];
            if (spec["layer"] != null) go.layer = (int)spec["layer"];
            var components = spec["components"] as JArray ?? new JArray();
            foreach (JObject c in components)
            {
                var type = Resolve((string)c["type"]);
                var comp = go.AddComponent(type);
                built.Add(new KeyValuePair<JObject, Component>(c, comp));
                if (c["enabled"] != null && comp is Behaviour) ((Behaviour)comp).SetEnabledQuietly((bool)c["enabled"]);
            }
            var t = go.transform;
            if (spec["position"] != null) t.localPosition = (Vector3)Convert(spec["position"], typeof(Vector3), null);
            if (spec["rotation"] != null) t.localEulerAngles = (Vector3)Convert(spec["rotation"], typeof(Vector3), null);
            if (spec["scale"] != null) t.localScale = (Vector3)Convert(spec["scale"], typeof(Vector3), null);
            var rt = go.transform as RectTransform;
            if (rt != null)
            {
                if (spec["anchorMin"] != null) rt.anchorMin = (Vector2)Convert(spec["anchorMin"], typeof(Vector2), null);
                if (spec["anchorMax"] != null) rt.anchorMax = (Vector2)Convert(spec["anchorMax"], typeof(Vector2), null);
                if (spec["pivot"] != null) rt.pivot = (Vector2)Convert(spec["pivot"], typeof(Vector2), null);
                if (spec["sizeDelta"] != null) rt.sizeDelta = (Vector2)Convert(spec["sizeDelta"], typeof(Vector2), null);
                if (spec["anchoredPosition"] != null) rt.anchoredPosition = (Vector2)Convert(spec["anchoredPosition"], typeof(Vector2), null);
            }
            var children = spec["children"] as JArray ?? new JArray();
            foreach (JObject child in children) Build(child, go, "GameObject", built);
            return go;
        }

        internal static Type Resolve(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                               .Where(x => typeof(Component).IsAssignableFrom(x)).ToArray();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.SingleOrDefault(x => x.Name == name);
            if (t == null) throw new InvalidDataException("Prefab component type not found: " + name);
            return types[name] = t;
        }

        static void Set(object target, string name, JToken value, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
            }
            var p = target.GetType().GetProperty(name, Members);
            if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            throw new InvalidDataException("Prefab field not found: " + target.GetType().Name + "." + name);
        }

        static float[] Numbers(JToken v) { return v.Select(x => (float)x).ToArray(); }

        static object Convert(JToken v, Type type, GameObject root)
        {
            if (v == null || v.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference((string)v, type, root);
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var e = (UnityEventBase)Activator.CreateInstance(type, true);
                foreach (JObject call in v)
                {
                    string target = (string)call["target"];
                    e.m_PersistentCalls.Add(new PersistentCall
                    {
                        target = Reference(target, target.Contains(":") ? typeof(Component) : typeof(GameObject), root),
                        methodName = (string)call["method"],
                        argument = call["arg"] == null || call["arg"].Type == JTokenType.Null ? null : ((JValue)call["arg"]).Value,
                    });
                }
                return e;
            }
            if (type == typeof(Vector2)) { var n = Numbers(v); return new Vector2(n[0], n[1]); }
            if (type == typeof(Vector3)) { var n = Numbers(v); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (type == typeof(Vector4)) { var n = Numbers(v); return new Vector4(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Quaternion)) { var n = Numbers(v); return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]); }
            if (type == typeof(Rect)) { var n = Numbers(v); return new Rect(n[0], n[1], n[2], n[3]); }
            if (type == typeof(Color) || type == typeof(Color32))
            {
                Color c;
                if (v.Type == JTokenType.String)
                {
                    string hex = ((string)v).TrimStart('#');
                    Func<int, float> at = i => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
                    c = new Color(at(0), at(2), at(4), hex.Length >= 8 ? at(6) : 1f);
                }
                else { var n = Numbers(v); c = new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f); }
                return type == typeof(Color) ? (object)c : (Color32)c;
            }
            if (type.IsEnum) return v.Type == JTokenType.String ? Enum.Parse(type, (string)v) : Enum.ToObject(type, (int)v);
            if (type.IsArray)
            {
                var items = v.Select(x => Convert(x, type.GetElementType(), root)).ToArray();
                var a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in v) list.Add(Convert(x, type.GetGenericArguments()[0], root));
                return list;
            }
            if (v is JObject && !type.IsPrimitive && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false))
            {
                var o = Activator.CreateInstance(type, true);
                foreach (var p in ((JObject)v).Properties()) Set(o, p.Name, p.Value, root);
                return o;
            }
            return v.ToObject(type);
        }

        // "path[:Type]" inside the prefab, or "@Resources/path" for another prefab or asset.
        static Object Reference(string reference, Type type, GameObject root)
        {
            if (reference.StartsWith("@", StringComparison.Ordinal))
            {
                var asset = Resources.Load(reference.Substring(1), typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
                if (asset == null) throw new InvalidDataException("Prefab reference not found: " + reference);
                return asset is GameObject && typeof(Component).IsAssignableFrom(type) ? ((GameObject)asset).GetComponent(type) : asset;
            }
            string path = reference, typeName = null;
            int colon = reference.IndexOf(':');
            if (colon >= 0) { path = reference.Substring(0, colon); typeName = reference.Substring(colon + 1); }
            var t = path == "" || path == "." ? root.transform : root.transform.Find(path);
            if (t == null) throw new InvalidDataException("Prefab object not found: " + reference);
            if (type == typeof(GameObject) || (typeName == null && type == typeof(Object))) return t.gameObject;
            var compType = typeName != null ? Resolve(typeName) : type;
            var comp = t.gameObject.GetComponent(compType);
            if (comp == null) throw new InvalidDataException("Prefab component not found: " + reference);
            return comp;
        }

        // What the engine's deserializing gives the game's fields left out of the file.
        static void FillBlanks(Component c, GameObject go)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Prefabs).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(f) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft == typeof(GameObject)) f.SetValue(c, BlankChild(go, f.Name, null));
                    else if (typeof(Component).IsAssignableFrom(ft)) { if (!ft.IsAbstract) f.SetValue(c, BlankChild(go, f.Name, ft).GetComponent(ft)); }
                    else if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Placeholder(ft, f.Name));
                    else if (!ft.IsAbstract && !ft.IsInterface && ft.GetConstructor(Members, null, Type.EmptyTypes, null) != null) f.SetValue(c, Activator.CreateInstance(ft, true));
                }
        }

        static GameObject BlankChild(GameObject parent, string name, Type component)
        {
            var go = new GameObject(name, true, component != null && component.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().Any(r => r.m_Type0 == typeof(RectTransform)));
            go.activeSelfFlag = false;
            go.transform.SetParent(parent.transform, false);
            if (component != null) go.AddComponent(component);
            return go;
        }

        // A blank asset of the type (no pixels, no samples), named as given; null for types it can't make.
        public static Object Placeholder(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4);
            else if (type == typeof(RenderTexture)) o = new RenderTexture(4, 4, 0);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) o = ScriptableObject.CreateInstance(type);
            else if (type.IsAbstract || type.GetConstructor(Members, null, Type.EmptyTypes, null) == null) return null;
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}
