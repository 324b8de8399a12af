// The stand-in engine's Instantiate: copies a GameObject hierarchy with its components' serialized
// fields (public or [SerializeField], of a type the engine serializes), pointing references into the
// copied hierarchy at their copies; Awake/OnEnable are sent once the copy is whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIns
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if (go == null && comp == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // With all set, every instance field is copied, private and unserialized ones too,
                // so a cloned ScriptableObject or other asset in this stub keeps values that
                // Unity, which copies an asset through its serialized data, leaves at their
                // defaults.
                CopyFields(original, copy, null, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = go ?? comp.gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            bool held = Engine.suppressMessages;
            Engine.suppressMessages = true;
            try
            {
                clone = CopyTree(source, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, false);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, false);
                if (placed) { clone.transform.position = position; clone.transform.rotation = rotation; }
            }
            finally { Engine.suppressMessages = held; }
            if (!held) Engine.Awaken(clone);
            return go != null ? (Object)clone : map[comp];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false, source.transform is RectTransform);
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObjectRef = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var cc = CopyTree(child.gameObject, map).transform;
                Engine.Roots.Remove(cc);
                cc.parentRef = copy.transform;
                copy.transform.children.Add(cc);
            }
            return copy;
        }

        // Copies the fields the engine serializes (all fields for plain assets and the engine's own
        // transform data), references into the copied hierarchy remapped through the map.
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                bool engineData = t == typeof(Transform) || t == typeof(RectTransform);
                foreach (var f in t.GetFields(Fields))
                {
                    if (engineData) { if (f.Name != "parentRef" && f.Name != "children") f.SetValue(to, f.GetValue(from)); continue; }
                    if (!all && !IsSerialized(f)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour) ((Behaviour)to).SetEnabledQuietly(((Behaviour)from).enabled);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsValueType ? t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) : t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { Object m; return map != null && map.TryGetValue(o, out m) ? m : o; }
            var t = v.GetType();
            // A struct, a [Serializable] one included, comes back as the same boxed value, so
            // arrays and lists inside it stay shared with the original and its object references
            // are not pointed at the copied hierarchy, whereas Unity copies them and remaps those
            // references.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var clone = Activator.CreateInstance(t, true);
            CopyFields(v, clone, map, false);
            return clone;
        }
    }
}
