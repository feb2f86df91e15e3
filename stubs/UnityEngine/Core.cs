// Stand-in for the Unity engine: objects, components, the GameObject tree and small value types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string m_name;

    public virtual string name { get => m_name; set => m_name = value; }

    static bool Dead(Object o) => o is null || o.destroyed;

    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name;

    /// <summary>
    /// Removes the object from the tree at once, where Unity destroys it at the end of the frame; a
    /// Transform is silently skipped, where Unity logs an error.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject g)
        {
            Life.Kill(g);
            var p = g.rt.p;
            if (p != null) p.kids.Remove(g.rt); else FrameLoop.roots.Remove(g);
            g.rt.p = null;
        }
        else if (obj is Component c && !(c is Transform))
        {
            Life.Kill(c);
            c.go?.comps.Remove(c);
        }
        else if (obj is not null) obj.destroyed = true;
    }

    public static GameObject Instantiate(GameObject original, Transform parent) => Instantiate(original, parent, false);
    /// <summary>
    /// worldPositionStays is ignored here; Unity uses it to keep the world position under the new
    /// parent.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) => Prefab.Instantiate(original, parent);

    public static T FindObjectOfType<T>() where T : Object
    {
        foreach (var r in FrameLoop.roots.ToArray())
        {
            var found = r.Collect<Object>(false).OfType<T>().FirstOrDefault();
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Empty here, and this stub loads no scenes; Unity keeps the object alive across scene loads.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }
}

public class Component : Object
{
    internal GameObject go;

    public override string name { get => go?.name; set { if (go != null) go.name = value; } }
    public GameObject gameObject => go;
    public Transform transform => go?.transform;

    public T GetComponent<T>() => go.GetComponent<T>();
    public Component GetComponent(string type) => go.GetComponent(type);
    public Component GetComponent(Type type) => go.GetComponent(type);
    public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => go.Collect<T>(includeInactive).ToArray();
}

public class Behaviour : Component
{
    internal bool awoken, live, started, m_enabled = true;

    public bool enabled
    {
        get => m_enabled;
        set
        {
            if (m_enabled == value) return;
            m_enabled = value;
            Life.Sync(this);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => FrameLoop.Start(this, routine);

    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        for (var t = GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= 1);
            if (m != null)
                return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
        }
        throw new MissingMethodException(GetType().Name, methodName);
    }

    public void StopAllCoroutines() => FrameLoop.StopAll(this);
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal readonly RectTransform rt = new RectTransform();
    internal bool self = true, asset;
    internal string prefab;

    public GameObject(string name) : this(name, null, false) { }

    internal GameObject(string name, Transform parent, bool asset)
    {
        this.name = name;
        this.asset = asset;
        rt.go = this;
        comps.Add(rt);
        if (parent != null)
        {
            rt.p = parent;
            parent.kids.Add(rt);
        }
        else if (!asset) FrameLoop.roots.Add(this);
    }

    public Transform transform => rt;
    public GameObject gameObject => this;
    public int layer { get; set; }
    public bool activeSelf => self;
    public bool activeInHierarchy => self && (rt.p == null || rt.p.go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (self == value) return;
        self = value;
        Life.Refresh(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        var c = Add(componentType, 0, true);
        Life.Refresh(this);
        return c;
    }

    internal Component Add(Type type, int depth, bool fill)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return rt;
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        comps.Add(c);
        if (fill) Prefab.Fill(c, depth);
        return c;
    }

    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
    public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponentInChildren<T>() => Collect<T>(false).FirstOrDefault();

    internal IEnumerable<T> Collect<T>(bool includeInactive)
    {
        if (!includeInactive && !activeInHierarchy) yield break;
        if (this is T me) yield return me;
        foreach (var c in comps.OfType<T>().ToArray()) yield return c;
        foreach (var k in rt.kids.ToArray())
            foreach (var c in k.go.Collect<T>(includeInactive)) yield return c;
    }

    public static GameObject Find(string name)
    {
        if (name.Contains('/'))
        {
            var s = name.TrimStart('/').Split('/', 2);
            foreach (var r in FrameLoop.roots.ToArray())
            {
                var t = r.self && r.name == s[0] ? (s.Length == 1 ? r.rt : r.rt.Find(s[1])) : null;
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        foreach (var r in FrameLoop.roots.ToArray())
        {
            var g = r.Collect<GameObject>(false).FirstOrDefault(x => x.name == name);
            if (g != null) return g;
        }
        return null;
    }
}

public class Transform : Component
{
    internal Transform p;
    internal readonly List<Transform> kids = new List<Transform>();

    internal Transform() { }

    public Transform parent { get => p; set => SetParent(value); }
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    public Transform FindChild(string path) => Find(path);

    /// <summary>
    /// worldPositionStays is ignored here, unlike Unity.
    /// </summary>
    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        if (p != null) p.kids.Remove(this); else FrameLoop.roots.Remove(go);
        p = parent;
        if (p != null) p.kids.Add(this); else if (!go.asset) FrameLoop.roots.Add(go);
        Life.Refresh(go);
    }

    public Transform Find(string path)
    {
        var t = this;
        foreach (var s in path.Split('/'))
            if ((t = t.kids.FirstOrDefault(k => k.name == s)) == null) return null;
        return t;
    }
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta { get; set; }
    public Vector2 anchoredPosition { get; set; }
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public override string ToString() => $"({x:F1}, {y:F1})";
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
}

public struct LayerMask
{
    /// <summary>
    /// Fixed values: "UI" gives 5 and every other name gives 0, where Unity looks the name up in
    /// the project's layers and gives -1 for an unknown one.
    /// </summary>
    public static int NameToLayer(string layerName) => layerName == "UI" ? 5 : 0;
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
    public static void LogError(object message) => Console.WriteLine("error: " + message);

    internal static void Exception(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        LogError($"{e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n')[0].Trim()}");
    }
}

public class Material : Object { public Material(string name) { this.name = name; } }
public class Sprite : Object { public Sprite(string name) { this.name = name; } }
public class Font : Object { public Font(string name) { this.name = name; } }
public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

public class TextAsset : Object
{
    public TextAsset(string name) { this.name = name; }
    public string text { get; internal set; } = "";
}
