// Stand-in for the Unity engine: lifecycle calls, coroutines, key input and the frame loop a host steps.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal object wait;
    internal int frame;
    internal bool done;

    internal Coroutine() { }
}

public abstract class CustomYieldInstruction
{
    public abstract bool keepWaiting { get; }
}

/// <summary>
/// Only five of Unity's key codes exist in this stub, with Unity's numbers.
/// </summary>
public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

public static class Input
{
    static KeyCode s_key;

    /// <summary>
    /// Only the single key last given to PressKey is seen, and only until the end of the next Step,
    /// which clears it. Unity reads the real keyboard and can report several keys down in one
    /// frame.
    /// </summary>
    public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && s_key == key;
    public static void PressKey(KeyCode key) => s_key = key;
    internal static void Clear() => s_key = KeyCode.None;
}

// Calls Awake, OnEnable, Start, Update, OnDisable and OnDestroy as Unity does.
static class Life
{
    static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

    internal static MethodInfo Method(Type type, string name)
    {
        if (s_methods.TryGetValue((type, name), out var m)) return m;
        for (var t = type; m == null && t != null && t != typeof(Behaviour); t = t.BaseType)
            m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        return s_methods[(type, name)] = m;
    }

    internal static void Call(Behaviour b, string name)
    {
        var m = Method(b.GetType(), name);
        if (m == null) return;
        try
        {
            if (m.Invoke(b, null) is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
        }
        catch (Exception e)
        {
            Debug.Exception(e);
        }
    }

    internal static void Sync(Behaviour b)
    {
        var g = b.go;
        if (b.destroyed || g == null || g.asset) return;
        bool on = g.activeInHierarchy;
        if (on && !b.awoken)
        {
            b.awoken = true;
            Call(b, "Awake");
            on = g.activeInHierarchy;
        }
        if (on && b.enabled && !b.live && !b.destroyed)
        {
            b.live = true;
            Call(b, "OnEnable");
            if (!b.started && !FrameLoop.starts.Contains(b)) FrameLoop.starts.Add(b);
        }
        else if (b.live && !(on && b.enabled))
        {
            b.live = false;
            Call(b, "OnDisable");
            if (!on && b is MonoBehaviour mb) mb.StopAllCoroutines();
        }
    }

    internal static void Refresh(GameObject g)
    {
        if (g.asset) return;
        foreach (var c in g.comps.ToArray())
            if (c is Behaviour b) Sync(b);
        foreach (var k in g.rt.kids.ToArray()) Refresh(k.go);
    }

    internal static void Kill(GameObject g)
    {
        foreach (var c in g.comps.ToArray()) Kill(c);
        foreach (var k in g.rt.kids.ToArray()) Kill(k.go);
        g.destroyed = true;
    }

    internal static void Kill(Component c)
    {
        if (c is Behaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Call(b, "OnDisable");
            }
            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            if (b.awoken)
            {
                b.awoken = false;
                Call(b, "OnDestroy");
            }
        }
        c.destroyed = true;
    }
}

// The host's and the tests' handle on the engine: one Step is one frame.
public static class FrameLoop
{
    internal static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly List<Behaviour> starts = new List<Behaviour>();
    static readonly List<Behaviour> s_updates = new List<Behaviour>();
    static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
    static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();

    public static int FrameCount { get; private set; }
    public static GameObject[] Roots => roots.ToArray();

    public static void Post(Action action) => s_posted.Enqueue(action);

    public static void Step()
    {
        FrameCount++;
        var pending = starts.ToArray();
        starts.Clear();
        foreach (var b in pending)
        {
            if (!b.live || b.started || b.destroyed) continue;
            b.started = true;
            if (Life.Method(b.GetType(), "Update") != null) s_updates.Add(b);
            Life.Call(b, "Start");
        }
        for (int n = s_posted.Count; n > 0 && s_posted.TryDequeue(out var a); n--)
        {
            try { a(); }
            catch (Exception e) { Debug.Exception(e); }
        }
        s_updates.RemoveAll(b => b.destroyed);
        foreach (var b in s_updates.ToArray())
            if (b.live && !b.destroyed) Life.Call(b, "Update");
        for (bool again = true; again;)
        {
            again = false;
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.done || c.frame >= FrameCount || !Ready(c)) continue;
                Advance(c);
                again |= c.done;
            }
        }
        s_coroutines.RemoveAll(c => c.done);
        Input.Clear();
    }

    public static int RunUntilIdle(int maxFrames = 300)
    {
        var clock = Stopwatch.StartNew();
        int frames = 0, counted = 0;
        while (counted < maxFrames && clock.ElapsedMilliseconds < 15000 && !Idle)
        {
            bool net = WWW.InFlight;
            Step();
            frames++;
            if (net) Thread.Sleep(1); else counted++;
        }
        return frames;
    }

    static bool Idle => starts.Count == 0 && s_posted.IsEmpty && !WWW.InFlight && !s_coroutines.Exists(c => !c.done);

    public static void Reset()
    {
        foreach (var g in roots.ToArray()) Object.Destroy(g);
        roots.Clear();
        starts.Clear();
        s_updates.Clear();
        s_coroutines.Clear();
        s_posted.Clear();
        WWW.Forget();
        Input.Clear();
        Application.isQuitting = false;
    }

    internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) throw new ArgumentNullException(nameof(routine));
        var g = owner.go;
        if (owner.destroyed || g == null || g.asset || !g.activeInHierarchy)
        {
            Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner, routine = routine };
        s_coroutines.Add(c);
        Advance(c);
        return c;
    }

    internal static void StopAll(MonoBehaviour owner)
    {
        foreach (var c in s_coroutines)
            if (c.owner == (object)owner) c.done = true;
    }

    /// <summary>
    /// Any yielded value other than a Coroutine or a CustomYieldInstruction, null included, lets
    /// the routine go on in the next Step. So other yield instructions wait only one frame here,
    /// while in Unity, for example, WaitForSeconds waits out its time.
    /// </summary>
    static bool Ready(Coroutine c) => c.wait switch
    {
        Coroutine w => w.done,
        CustomYieldInstruction y => !y.keepWaiting,
        _ => true,
    };

    static void Advance(Coroutine c)
    {
        c.frame = FrameCount;
        try
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
        }
        catch (Exception e)
        {
            c.done = true;
            Debug.Exception(e);
            return;
        }
        if (c.wait is IEnumerator nested && !c.done) c.wait = c.owner.StartCoroutine(nested);
    }
}
