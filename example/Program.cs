// The example host: plays Unity's part for the game (start scene, frame loop, typed commands).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Builds the hierarchy the game expects before ApplicationMain is added: a "UI Root" root with
// "Canvas" and "PopupCanvas" children. The load command uses PopupCanvas as its default parent.
var uiRoot = new GameObject("UI Root");
new GameObject("Canvas").transform.SetParent(uiRoot.transform, false);
new GameObject("PopupCanvas").transform.SetParent(uiRoot.transform, false);
// ApplicationMain may sit in a namespace: look it up by its simple name once Game is loaded.
new GameObject("ApplicationMain").AddComponent(Type.GetType("ApplicationMain, Game") ?? Host.FindType("ApplicationMain", typeof(MonoBehaviour)));
// The count printed is whatever FrameLoop.RunUntilIdle returns, reported as frames, so startup
// work shows before the first command is read.
Console.WriteLine($"started ({FrameLoop.RunUntilIdle()} frames)");

string line;
// Reading stops at end of input, when Application.isQuitting becomes true, or on the quit command
// below.
while (!Application.isQuitting && (line = Console.ReadLine()) != null)
{
    // Blank lines are skipped without echo. Every other line is echoed with "> ", so the output
    // reads as a transcript.
    line = line.Trim();
    if (line.Length == 0) continue;
    Console.WriteLine("> " + line);
    var words = Host.Split(line);
    // Lines starting with '#' are echoed as comments but never run.
    if (line.StartsWith('#')) continue;
    if (words[0] == "quit") break;
    try
    {
        // Host.Run returns a short reply. Frames are then run so the command's effects settle
        // before the next line is read.
        var said = Host.Run(words[0], words.Skip(1).ToArray());
        Console.WriteLine($"{said} ({FrameLoop.RunUntilIdle()} frames)");
    }
    catch (Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        // Reflection wraps a called method's exception in TargetInvocationException. The loop
        // above strips those layers, so the message shown is the game's own, plus one level of
        // inner message.
        Console.WriteLine("error: " + e.Message + (e.InnerException != null ? ": " + e.InnerException.Message : ""));
        // Frames are still run after a failed command, just as after a successful one.
        FrameLoop.RunUntilIdle();
    }
}

/// <summary>
/// Turns command words into engine actions by reflection. It finds objects by path, components and
/// types by simple name, converts text arguments to parameter types, and formats results for the
/// console.
/// </summary>
static class Host
{
    /// <summary>
    /// Only public members are visible. A private method or field is never found by call, inspect
    /// or Resolve.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>
    /// The keys are also the set of known commands. The number of '&lt;' in a usage line is the
    /// minimum argument count Run checks. For example, "call &lt;Target&gt; &lt;Method&gt; [args…]"
    /// has two, so call needs at least two words after it.
    /// </summary>
    static readonly Dictionary<string, string> s_usage = new Dictionary<string, string>
    {
        ["call"] = "call <Target> <Method> [args…]", ["load"] = "load <prefab path> [parent path]",
        ["new"] = "new <path> [Component…]", ["show"] = "show [path]", ["key"] = "key <KeyCode>",
        ["inspect"] = "inspect <Target> <member>", ["frames"] = "frames <n>",
    };

    // Words; "…" or '…' keeps spaces (single quotes can hold JSON).
    public static string[] Split(string line) =>
        Regex.Matches(line, "\"([^\"]*)\"|'([^']*)'|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value).ToArray();

    public static string Run(string command, string[] a)
    {
        if (!s_usage.TryGetValue(command, out var usage)) throw new ArgumentException("unknown command " + command);
        if (a.Length < usage.Count(c => c == '<')) throw new ArgumentException("usage: " + usage);
        // "frames" is the only key without its own case, so it falls to default.
        switch (command)
        {
            case "call":
                return Call(a[0], a[1], a.Skip(2).ToArray());
            case "load":
                // Resources.Load gives null for a missing prefab path, and the ?? throw turns that
                // into a readable error.
                var asset = Resources.Load<GameObject>(a[0]) ?? throw new ArgumentException("no prefab " + a[0]);
                // Without a parent path the prefab goes under UI Root/PopupCanvas. Find throws if
                // no active object has the given path.
                var parent = Find(a.Length > 1 ? a[1] : "UI Root/PopupCanvas");
                // The reply gives the instance's full path, in the form later commands accept as a
                // target.
                return $"loaded {PathOf(Object.Instantiate(asset, parent.transform, false))}";
            case "new":
                // New reuses existing objects along the path but always creates the last part.
                // Each added component type must be found by simple name and derive from
                // Component.
                var made = New(a[0]);
                foreach (var n in a.Skip(1))
                    made.AddComponent(FindType(n, typeof(Component)) ?? throw new ArgumentException("no component " + n));
                return "created " + PathOf(made);
            case "show":
                // With no path, every root in FrameLoop.Roots is printed.
                foreach (var r in a.Length > 0 ? new[] { Find(a[0]) } : FrameLoop.Roots) Show(r, 0);
                return "shown";
            case "key":
                // Key names parse case-insensitively. Exactly one frame is stepped here, before
                // the main loop's own idle run.
                Input.PressKey(Enum.Parse<KeyCode>(a[0], true));
                FrameLoop.Step();
                return "pressed " + a[0];
            case "inspect":
                var v = Value(a[0], a[1]);
                // Dictionaries print one "key: value" line per entry and other enumerables one
                // line per item. Strings are excluded because they would enumerate as characters.
                if (v is IDictionary d)
                    foreach (DictionaryEntry e in d) Console.WriteLine($"  {Format(e.Key)}: {Format(e.Value)}");
                else if (v is IEnumerable list && !(v is string))
                    foreach (var x in list) Console.WriteLine("  " + Format(x));
                else Console.WriteLine("  " + Format(v));
                return $"inspected {a[0]}.{a[1]}";
            default:
                // A non-number makes int.Parse throw, which the main loop reports. A zero or
                // negative count steps no frames.
                int frames = int.Parse(a[0]);
                for (int i = 0; i < frames; i++) FrameLoop.Step();
                return $"stepped {frames} frames";
        }
    }

    // A click: a public method of the target component (or object, or type), arguments converted.
    static string Call(string target, string method, string[] args)
    {
        // Resolve gives an instance and its type, or a null instance and a type. With a null
        // instance only static methods qualify.
        var (o, t) = Resolve(target, method);
        // Overloads whose parameter count equals the argument count sort first, since false orders
        // before true. The first overload whose arguments all convert is invoked.
        foreach (var m in t.GetMethods(Members).Where(x => x.Name == method && (o != null || x.IsStatic)).OrderBy(x => x.GetParameters().Length != args.Length))
        {
            var ps = m.GetParameters();
            // A missing callback (delegate) argument is passed as null, as a button without a listener would.
            if (args.Length > ps.Length || args.Length < ps.Count(x => !x.IsOptional && !typeof(Delegate).IsAssignableFrom(x.ParameterType))) continue;
            object[] values;
            // A failed conversion only skips this overload. Missing trailing arguments take the
            // parameter's default, or null.
            try { values = ps.Select((x, i) => i < args.Length ? Convert(args[i], x.ParameterType) : x.HasDefaultValue ? x.DefaultValue : null).ToArray(); }
            catch (Exception) { continue; }
            // Exceptions thrown by the invoked method are not caught here. They reach the main
            // loop wrapped in TargetInvocationException.
            var r = m.Invoke(m.IsStatic ? null : o, values);
            return $"called {t.Name}.{method}" + (m.ReturnType == typeof(void) ? "" : " = " + Format(r));
        }
        // Reached when no overload both fits the argument count and converts every argument.
        throw new MissingMethodException($"{t.Name} has no public {method} taking ({string.Join(", ", args)})");
    }

    // Target: an active component's type name, an object's path or name, or else a type for statics.
    static (object, Type) Resolve(string target, string member)
    {
        // A name without '/' is first matched against the type names of active components under
        // the roots. The first match in root order wins.
        if (!target.Contains('/'))
        {
            var c = FrameLoop.Roots.SelectMany(r => r.transform.GetComponentsInChildren<Component>(false)).FirstOrDefault(x => x.GetType().Name == target);
            if (c != null) return (c, c.GetType());
        }
        // Next comes an indexed path such as "a/b/name[2]", then GameObject.Find by path or name.
        var g = Nth(target) ?? GameObject.Find(target);
        if (g != null)
        {
            // The object's own components are searched in order, then the GameObject itself, for
            // the first that has a member with that name. A name shared by two components
            // therefore resolves to the earlier one.
            var o = Comps(g).Cast<object>().Append(g).FirstOrDefault(x => x.GetType().GetMember(member, Members).Length > 0)
                ?? throw new MissingMemberException($"{target} has no {member}");
            return (o, o.GetType());
        }
        // Last resort: a type by simple name, used for static members, with a null instance.
        return (null, FindType(target, null) ?? throw new ArgumentException("no active " + target));
    }

    static void Show(GameObject g, int depth)
    {
        // Inactive objects, and everything under them, are left out of the tree.
        if (!g.activeInHierarchy) return;
        var info = new List<string>();
        foreach (var c in Comps(g))
        {
            var off = c is Behaviour b && !b.enabled ? " (off)" : "";
            switch (c)
            {
                case Text t: info.Add($"text \"{t.text}\"{off}"); break;
                case Image i: info.Add($"image {i.sprite?.name ?? "-"}{(i.material != null ? " material " + i.material.name : "")}{off}"); break;
                case Slider s: info.Add($"slider {s.value}"); break;
                case InputField f: info.Add($"input \"{f.text}\""); break;
                // Only MonoBehaviours from outside the assembly that defines UnityEngine.Object
                // are named. Game scripts show up, while built-in components not matched above do
                // not.
                case MonoBehaviour m when m.GetType().Assembly != typeof(Object).Assembly: info.Add(m.GetType().Name + off); break;
            }
        }
        Console.WriteLine(new string(' ', depth * 2) + g.name + (info.Count > 0 ? "  [" + string.Join("; ", info) + "]" : ""));
        for (int i = 0; i < g.transform.childCount; i++) Show(g.transform.GetChild(i).gameObject, depth + 1);
    }

    /// <summary>
    /// GetComponentsInChildren(true) includes inactive children. The filter keeps only the
    /// components on g itself.
    /// </summary>
    static IEnumerable<Component> Comps(GameObject g) => g.transform.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == g);

    // "a/b/name[2]": the third active child named name under a/b (cells share their names).
    static GameObject Nth(string path)
    {
        // Example: "UI Root/Canvas/Cell[2]" gives parent "UI Root/Canvas", name "Cell", index 2.
        // An index past the matching children, or a path without [n], gives null, and Resolve then
        // falls back to GameObject.Find.
        var m = Regex.Match(path, @"^(.*)/([^/]+)\[(\d+)\]$");
        var parent = m.Success ? GameObject.Find(m.Groups[1].Value) : null;
        if (parent == null) return null;
        return Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).gameObject)
            .Where(x => x.activeSelf && x.name == m.Groups[2].Value).ElementAtOrDefault(int.Parse(m.Groups[3].Value));
    }

    static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);

    /// <summary>
    /// Joins names up to the root with '/', matching the paths Find accepts.
    /// </summary>
    static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

    static GameObject New(string path)
    {
        var parts = path.Split('/');
        Transform t = null;
        for (int i = 0; i < parts.Length; i++)
        {
            // The first part is matched against root names, later parts against direct children
            // via Transform.Find. Example: "A/B/C" with root A existing reuses A, finds or creates
            // B under A, and creates C under B.
            var next = i == parts.Length - 1 ? null : t == null ? FrameLoop.Roots.FirstOrDefault(r => r.name == parts[i])?.transform : t.Find(parts[i]);
            if (next == null)
            {
                next = new GameObject(parts[i]).transform;
                // A newly made first part has no parent, so it becomes a root.
                if (t != null) next.SetParent(t, false);
            }
            t = next;
        }
        return t.gameObject;
    }

    /// <summary>
    /// Searches every loaded assembly. If an assembly loads only partly, its loadable types are
    /// still used. The first type with the simple name wins, so same-named types in different
    /// namespaces resolve by assembly order.
    /// </summary>
    public static Type FindType(string name, Type baseType) =>
        AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
            .FirstOrDefault(t => t.Name == name && (baseType == null || baseType.IsAssignableFrom(t)));

    // A public field or property of the target (members chained with '.').
    static object Value(string target, string members)
    {
        // The first member name in the chain decides which of the object's components is the
        // starting instance.
        var (o, t) = Resolve(target, members.Split('.')[0]);
        foreach (var name in members.Split('.'))
        {
            var f = t.GetField(name, Members);
            // A field is preferred over a property of the same name. A name matching neither
            // throws MissingMemberException.
            var p = f == null ? t.GetProperty(name, Members) ?? throw new MissingMemberException(t.Name, name) : null;
            o = f != null ? f.GetValue(o) : p.GetValue(o);
            t = o?.GetType();
        }
        return o;
    }

    // An argument "@Target.member…" passes that value, as an inspector reference would.
    static object Convert(string s, Type t)
    {
        // The text between '@' and the first '.' is the target, and the rest is the member chain
        // passed to Value.
        if (s.StartsWith("@")) return Value(s.Substring(1).Split('.')[0], s.Substring(s.IndexOf('.') + 1));
        // A Nullable<T> parameter is converted as T.
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (t == typeof(string) || t == typeof(object)) return s;
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(bool)) return bool.Parse(s);
        // Invariant culture makes "1.5" parse the same on every locale.
        if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        // Any other type is read as JSON, except the literal null.
        return s == "null" ? null : JsonConvert.DeserializeObject(s, t);
    }

    static string Format(object v)
    {
        if (v == null) return "null";
        var s = v.ToString();
        // When ToString just returns the type name, JSON is used instead. Reference loops are
        // skipped, and a serialization failure falls back to the type name.
        if (s != v.GetType().ToString()) return s;
        try { return JsonConvert.SerializeObject(v, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }); }
        catch (Exception) { return s; }
    }
}
