// Stand-in for the Unity engine: Resources.Load from JSON files, prefabs, serialized fields and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine;

public static class Resources
{
    static string s_root;
    static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

    public static string Root
    {
        get => s_root ??= Path.Combine(AppContext.BaseDirectory, "Resources");
        set
        {
            s_root = value;
            s_cache.Clear();
        }
    }

    public static T Load<T>(string path) where T : Object => Load(typeof(T), path) as T;

    internal static string FileOf(string path) => Path.Combine(Root, path + ".json");

    /// <summary>
    /// Assets are read from JSON files under Root, not from Unity's packed Resources folders. A
    /// TextAsset is read anew on every call, and a missing file gives null.
    /// </summary>
    internal static Object Load(Type type, string path)
    {
        if (type == typeof(TextAsset))
        {
            var file = FileOf(path);
            return File.Exists(file) ? new TextAsset(Path.GetFileName(path)) { text = File.ReadAllText(file) } : null;
        }
        var key = type.Name + ":" + path;
        if (s_cache.TryGetValue(key, out var o)) return o;
        if (type == typeof(GameObject)) return Prefab.Build(path, key);
        // Sprites, materials, fonts and audio clips are made from the path alone, with no file. So
        // every path gives an object here, where Unity returns null for an asset that does not
        // exist.
        return Prefab.IsArt(type) ? s_cache[key] = (Object)Activator.CreateInstance(type, path) : null;
    }

    internal static void Cache(string key, Object asset) => s_cache[key] = asset;
}

// Builds prefab files, fills blank serialized fields and copies objects for Instantiate.
static class Prefab
{
    static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
    static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
    static bool s_quiet;
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Mistakes in a prefab file are told once, when its asset is built.
    static void Warn(string message)
    {
        if (!s_quiet) Debug.LogWarning(message);
    }

    internal static bool IsArt(Type t) => t == typeof(Sprite) || t == typeof(Material) || t == typeof(Font) || t == typeof(AudioClip);

    static bool IsFillable(Type t) => t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || IsArt(t);

    static Type Elem(Type t) => t.IsArray ? t.GetElementType()
        : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

    // Serialized fields: [SerializeField] and public instance fields, the class's and its bases'.
    internal static FieldInfo[] Fields(Type type)
    {
        if (s_fields.TryGetValue(type, out var r)) return r;
        var l = new List<FieldInfo>();
        for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            l.AddRange(t.GetFields(Declared).Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
        return s_fields[type] = l.ToArray();
    }

    internal static Type FindType(string name)
    {
        if (s_types.TryGetValue(name, out var found)) return found;
        var engine = typeof(Object).Assembly;
        for (int pass = 0; pass < 2; pass++)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != engine && !a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name)) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return s_types[name] = t;
            }
            try { Assembly.Load("Game"); } catch { break; }
        }
        return null;
    }

    /// <summary>
    /// Serialized object fields that the prefab file leaves null get blank objects here, components
    /// nested at most three levels deep. In a Unity player such fields stay unassigned.
    /// </summary>
    internal static void Fill(Component c, int depth)
    {
        foreach (var f in Fields(c.GetType()))
            if (f.GetValue(c) == null && Blank(f.FieldType, f.Name, c.go, depth) is object v) f.SetValue(c, v);
    }

    // The blank object a field of this type gets, standing in for what a scene would hold.
    static object Blank(Type t, string name, GameObject owner, int depth)
    {
        if (t == typeof(GameObject)) return new GameObject(name, owner.rt, owner.asset);
        if (typeof(Component).IsAssignableFrom(t))
            return t.IsAbstract || depth >= 3 ? null : new GameObject(name, owner.rt, owner.asset).Add(t, depth + 1, true);
        if (IsArt(t)) return Activator.CreateInstance(t, name);
        var e = Elem(t);
        return e != null && IsFillable(e) ? List(t, e, new object[0]) : null;
    }

    static object List(Type t, Type e, IEnumerable<object> items)
    {
        var l = items.ToList();
        var r = t.IsArray ? Array.CreateInstance(e, l.Count) : (IList)Activator.CreateInstance(t);
        for (int i = 0; i < l.Count; i++)
            if (t.IsArray) r[i] = l[i];
            else r.Add(l[i]);
        return r;
    }

    internal static GameObject Build(string path, string cacheKey)
    {
        var file = Resources.FileOf(path);
        if (!File.Exists(file)) return null;
        JObject json;
        try { json = JObject.Parse(File.ReadAllText(file)); }
        catch (Exception e) { throw new InvalidDataException($"prefab {path}: {e.Message}"); }
        var nodes = new List<(GameObject, JObject)>();
        var root = Node(json, null, nodes, path);
        if (cacheKey != null)
        {
            root.prefab = path;
            Resources.Cache(cacheKey, root);
        }
        foreach (var (g, j) in nodes)
            foreach (var f in (j["fields"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                Apply(g, root, f.Name, f.Value, path);
        foreach (var (g, _) in nodes)
            foreach (var c in g.comps.ToArray()) Fill(c, 0);
        return root;
    }

    static GameObject Node(JObject j, Transform parent, List<(GameObject, JObject)> nodes, string path)
    {
        var g = new GameObject((string)j["name"] ?? "GameObject", parent, true) { self = (bool?)j["active"] ?? true };
        if (j["anchoredPosition"] is JToken position) g.rt.anchoredPosition = position.ToObject<Vector2>();
        foreach (var n in j["components"] ?? new JArray())
        {
            var t = FindType((string)n);
            if (t == null) Warn($"prefab {path}: no component {n}");
            else g.Add(t, 0, false);
        }
        nodes.Add((g, j));
        foreach (var k in j["children"] ?? new JArray()) Node((JObject)k, g.rt, nodes, path);
        return g;
    }

    static void Apply(GameObject g, GameObject root, string name, JToken v, string path)
    {
        foreach (var c in g.comps)
        {
            var f = Array.Find(Fields(c.GetType()), x => x.Name == name);
            if (f == null) continue;
            try { f.SetValue(c, Convert(v, f.FieldType, name, g, root)); }
            catch (Exception e) { Warn($"prefab {path}: field {name}: {e.Message}"); }
            return;
        }
        Warn($"prefab {path}: no field {name} on {g.name}");
    }

    static object Convert(JToken v, Type t, string name, GameObject g, GameObject root)
    {
        var e = Elem(t);
        if (e != null && v.Type == JTokenType.Integer)
            return List(t, e, Enumerable.Range(0, (int)v).Select(i => Blank(e, name + i, g, 0) ?? (e.IsValueType ? Activator.CreateInstance(e) : null)));
        if (e != null && v is JArray a) return List(t, e, a.Select((x, i) => Convert(x, e, name + i, g, root)));
        if (v is JObject o && o["active"] != null)
        {
            var b = Blank(t, name, g, 0);
            (b as GameObject ?? (b as Component)?.go)?.SetActive((bool)o["active"]);
            return b;
        }
        if (v.Type == JTokenType.String && typeof(Object).IsAssignableFrom(t))
        {
            var s = (string)v;
            if (IsArt(t) && !s.StartsWith('#')) return Resources.Load(t, s);
            var src = !s.StartsWith('#') ? Resources.Load<GameObject>(s) : s.Length == 1 ? root : root.rt.Find(s.Substring(1))?.go;
            if (src == null) throw new ArgumentException("nothing at " + s);
            return t == typeof(GameObject) ? src : src.GetComponent(t) ?? throw new ArgumentException($"no {t.Name} at {s}");
        }
        return v.Type == JTokenType.Null ? null : v.ToObject(t);
    }

    /// <summary>
    /// An object loaded from a prefab file is rebuilt from that file. Changes made to the loaded
    /// asset are therefore not carried into the copy, unlike Unity, which copies the object as it
    /// stands.
    /// </summary>
    internal static GameObject Instantiate(GameObject original, Transform parent)
    {
        if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
        s_quiet = true;
        GameObject copy;
        try { copy = (original.prefab != null ? Build(original.prefab, null) : null) ?? Clone(original); }
        finally { s_quiet = false; }
        copy.name = original.name + "(Clone)";
        if (parent == null || !parent.go.asset) Live(copy);
        copy.rt.SetParent(parent);
        return copy;
    }

    static void Live(GameObject g)
    {
        g.asset = false;
        foreach (var k in g.rt.kids) Live(k.go);
    }

    // A copy of an object not built from a file: same tree, components and serialized values,
    // references into the copied tree pointing at the copy.
    static GameObject Clone(GameObject src)
    {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<(Component, Component)>();
        var copy = Copy(src, null, map, pairs);
        foreach (var (s, d) in pairs)
        {
            foreach (var f in Fields(s.GetType())) f.SetValue(d, Remap(f.GetValue(s), map));
            for (var t = s.GetType(); t.Assembly == typeof(Object).Assembly && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Declared & ~BindingFlags.Public)) f.SetValue(d, f.GetValue(s));
            if (s is Behaviour sb) ((Behaviour)d).m_enabled = sb.m_enabled;
        }
        return copy;
    }

    static GameObject Copy(GameObject s, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
    {
        var g = new GameObject(s.name, parent, true) { self = s.self, layer = s.layer };
        g.rt.sizeDelta = s.rt.sizeDelta;
        g.rt.anchoredPosition = s.rt.anchoredPosition;
        map[s] = g;
        map[s.rt] = g.rt;
        foreach (var c in s.comps.Skip(1))
        {
            var d = g.Add(c.GetType(), 0, false);
            map[c] = d;
            pairs.Add((c, d));
        }
        foreach (var k in s.rt.kids) Copy(k.go, g.rt, map, pairs);
        return g;
    }

    static object Remap(object v, Dictionary<object, object> map)
    {
        if (v == null) return null;
        if (map.TryGetValue(v, out var m)) return m;
        if (!(v is Array) && Elem(v.GetType()) == null) return v;
        var r = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
        for (int i = 0; i < r.Count; i++)
            if (r[i] != null && map.TryGetValue(r[i], out var x)) r[i] = x;
        return r;
    }
}
