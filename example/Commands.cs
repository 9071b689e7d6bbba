using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

// The host's commands. Paths start at a component type of the scene, a static type or a GameObject
// name, then go through public fields and properties, with [i] for array and list elements.
static class Commands
{
    /// <summary>
    /// Every frame steps time by 1/60 s, and "wait" turns seconds into frames at this same rate.
    /// </summary>
    const float Frame = 1f / 60f;
    const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// Top-level types sort before nested ones, and OrderBy keeps the assembly order otherwise, so
    /// a short name resolves first to a top-level type from the game's assembly.
    /// </summary>
    static readonly Dictionary<string, Type> Types = new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly }
        .SelectMany(a => a.GetExportedTypes()).OrderBy(t => t.IsNested).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

    /// <summary>
    /// Run prints these two kinds with their own prefixes; every other exception is printed as an
    /// error with the whole line.
    /// </summary>
    class Unknown : Exception { public Unknown(string what) : base(what) { } }
    class Refused : Exception { public Refused(string what) : base(what) { } }

    // Paid items come only from the store's answer: these members take that answer or hold the worn
    // costume, so the host neither calls nor sets them.
    static readonly HashSet<string> StoreOnly = new HashSet<string> { "IAPManager.NoAds", "IAPManager.GetCostume",
        "IAPManager.RestoreCostume", "ShopManager.BuyCashSpecialItem", "ShopManager.RestoreSpecialItem",
        "ShopManager.curCostume", "ShopManager.costumeType" };

    /// <summary>
    /// The key uses the declaring type, so a name matches only where the member is declared.
    /// </summary>
    static void CheckStore(MemberInfo m)
    {
        string name = m.DeclaringType.Name + "." + m.Name;
        if (StoreOnly.Contains(name)) throw new Refused(name);
    }

    public static void Run(string line)
    {
        // Only the first space splits, so the argument keeps inner spaces for "set" and "show".
        string[] parts = line.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        string[] words = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (parts[0])
            {
                case "frames": Frames(int.Parse(arg, Inv)); break;
                // Rounds up to whole frames; the 0.001 keeps float error from adding one: 0.5 s
                // gives 30 frames, not 31.
                case "wait": Frames((int)Math.Ceiling(float.Parse(arg, Inv) * 60f - 0.001f)); break;
                case "key": Engine.PressKey((KeyCode)Parse(typeof(KeyCode), arg)); break;
                case "call": Call(words); break;
                case "trigger": Engine.SendTrigger(Find(words[0]), Find(words[1])); break;
                case "collide": Engine.SendCollision(Find(words[0]), Find(words[1])); break;
                // The value is everything after the path, so it may hold spaces and commas.
                case "set": Set(words[0], arg.Substring(words[0].Length).Trim()); break;
                case "show": Console.WriteLine(arg + " = " + Format(Get(arg))); break;
                case "pause": Engine.SendApplicationPause(true); break;
                case "resume": Engine.SendApplicationPause(false); break;
                default: throw new Unknown(parts[0]);
            }
        }
        catch (Unknown e) { Console.WriteLine("[Host] unknown: " + e.Message); }
        catch (Refused e) { Console.WriteLine("[Host] refused: " + e.Message); }
        catch (Exception e) { Console.WriteLine("[Host] error: " + line + ": " + e.Message); }
    }

    static void Frames(int n)
    {
        // Stops early once a quit is requested.
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.RunFrame(Frame);
    }

    // "Name" or "Name[i]": the (i-th) live object of that name.
    static GameObject Find(string name)
    {
        // A lazy name with an optional digit index; with no index the first match is taken.
        Match m = Regex.Match(name, @"^(.+?)(?:\[(\d+)\])?$");
        // The index counts objects of that name in Engine.AllObjects order; past the end it gives
        // null and so Unknown.
        GameObject go = Engine.AllObjects.Where(g => g.name == m.Groups[1].Value)
            .ElementAtOrDefault(m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0);
        if (go == null) throw new Unknown(name);
        return go;
    }

    static void Call(string[] words)
    {
        string target = words[0];
        // The last dot splits off the method name, so the object path may itself be dotted.
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new Unknown(target);
        Type type;
        // For a type root that is not a component, obj is null and type names the type for static
        // calls.
        object obj = Walk(target.Substring(0, dot), out type);
        string[] args = words.Skip(1).ToArray();
        // Looks on the runtime type when there is an object. Overloads are tried fewest parameters
        // first, and generic definitions are left out because they cannot be invoked without type
        // arguments.
        var methods = (obj != null ? obj.GetType() : type).GetMethods(Public | BindingFlags.FlattenHierarchy)
            .Where(m => m.Name == target.Substring(dot + 1) && !m.IsGenericMethodDefinition).OrderBy(m => m.GetParameters().Length).ToList();
        if (methods.Count == 0) throw new Unknown(target);
        // The store check runs before any overload is tried.
        CheckStore(methods[0]);
        foreach (MethodInfo m in methods)
        {
            // The first overload whose parameters accept the words is called.
            object[] values = Arguments(m.GetParameters(), args);
            if (values == null) continue;
            if (!m.IsStatic && obj == null) throw new Unknown(target.Substring(0, dot) + " (no object)");
            object result;
            try { result = m.Invoke(m.IsStatic ? null : obj, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (m.ReturnType != typeof(void)) Console.WriteLine(target + " = " + Format(result));
            return;
        }
        // No overload accepted these arguments.
        throw new Unknown(string.Join(" ", words));
    }

    static object[] Arguments(ParameterInfo[] ps, string[] args)
    {
        // Extra words fold into a last string parameter with single spaces: "call X.Say a b c" on
        // Say(string) passes "a b c".
        if (args.Length > ps.Length && ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(string))
            args = args.Take(ps.Length - 1).Concat(new[] { string.Join(" ", args.Skip(ps.Length - 1)) }).ToArray();
        if (args.Length > ps.Length) return null;
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            if (i >= args.Length)
            {
                // Missing trailing arguments are allowed only for optional parameters, which take
                // their defaults.
                if (!ps[i].IsOptional) return null;
                values[i] = ps[i].DefaultValue;
                continue;
            }
            // A conversion failure means this overload does not fit, rather than an error.
            try { values[i] = Convert(args[i], ps[i].ParameterType); }
            catch (Exception) { return null; }
        }
        return values;
    }

    // A path as steps: its first name, then member names and element indexes.
    static List<object> Steps(string path)
    {
        var steps = new List<object>();
        foreach (string part in path.Split('.'))
        {
            // Each dotted part is a word with any number of [n]: "a.b[2][0]" gives "a", "b", 2, 0.
            Match m = Regex.Match(part, @"^(\w+)((?:\[\d+\])*)$");
            if (!m.Success) throw new Unknown(path);
            steps.Add(m.Groups[1].Value);
            foreach (Match i in Regex.Matches(m.Groups[2].Value, @"\d+")) steps.Add(int.Parse(i.Value));
        }
        return steps;
    }

    static object Get(string path)
    {
        Type type;
        return Walk(path, out type);
    }

    static object Walk(string path, out Type type)
    {
        List<object> steps = Steps(path);
        var holders = new List<object>();
        return Walk(steps, holders, out type);
    }

    // Follows the steps; holders gets the object each step was read from.
    static object Walk(List<object> steps, List<object> holders, out Type type)
    {
        object value = Root(steps, out type);
        // A "Name[i]" root already used its index in Root, so the walk starts after it.
        int start = value is GameObject && steps.Count > 1 && steps[1] is int ? 2 : 1;
        for (int i = start; i < steps.Count; i++)
        {
            // Set relies on holders lining up with the last steps of the path.
            holders.Add(value);
            value = Read(value, type, steps[i], out type);
        }
        return value;
    }

    static object Root(List<object> steps, out Type type)
    {
        var name = (string)steps[0];
        // A type name is the root unless an index follows; then the name is taken as a GameObject
        // name.
        if (Types.TryGetValue(name, out type) && !(steps.Count > 1 && steps[1] is int))
        {
            // A non-component type is a static root: null value, with type set.
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            Type t = type;
            // Falls back to scanning Engine.AllObjects when FindObjectOfType returns nothing.
            object c = UnityEngine.Object.FindObjectOfType(t)
                ?? Engine.AllObjects.Select(g => g.GetComponent(t)).FirstOrDefault(x => x != null);
            // With no such component but a GameObject of that name, the walk falls through to the
            // GameObject.
            if (c != null || !Engine.AllObjects.Any(g => g.name == name)) return c;
        }
        type = typeof(GameObject);
        return Find(steps.Count > 1 && steps[1] is int ? name + "[" + steps[1] + "]" : name);
    }

    static object Read(object holder, Type holderType, object step, out Type type)
    {
        if (step is int)
        {
            if (holder == null) throw new Unknown("null[" + step + "]");
            var list = (IList)holder;
            object e = list[(int)step];
            // The element type comes from the value itself; a null element gives object.
            type = e != null ? e.GetType() : typeof(object);
            return e;
        }
        var name = (string)step;
        MemberInfo member = Member(holder != null ? holder.GetType() : holderType, name);
        // On a GameObject, a step may name a component type, as in "Ball.Rigidbody2D".
        if (member == null && holder is GameObject && Types.TryGetValue(name, out type) && typeof(Component).IsAssignableFrom(type))
            return ((GameObject)holder).GetComponent(type);
        if (member == null) throw new Unknown(name);
        var f = member as FieldInfo;
        var p = member as PropertyInfo;
        bool isStatic = f != null ? f.IsStatic : p.GetGetMethod().IsStatic;
        // A destroyed Unity object equals null through its == operator, so it counts as missing
        // for instance members.
        if (!isStatic && (holder == null || holder is UnityEngine.Object && (UnityEngine.Object)holder == null))
            throw new Unknown(name + " (no object)");
        type = f != null ? f.FieldType : p.PropertyType;
        return f != null ? f.GetValue(isStatic ? null : holder) : p.GetValue(isStatic ? null : holder);
    }

    /// <summary>
    /// Walks up the base types, one declared level at a time, so the nearest declaration wins. At
    /// each level fields come before properties; indexers and properties without a getter are
    /// skipped.
    /// </summary>
    static MemberInfo Member(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            const BindingFlags flags = Public | BindingFlags.DeclaredOnly;
            MemberInfo m = (MemberInfo)t.GetField(name, flags)
                ?? t.GetProperties(flags).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null);
            if (m != null) return m;
        }
        return null;
    }

    // Sets the last step; a struct on the way (a position, a velocity) is written back to its holder.
    static void Set(string path, string text)
    {
        List<object> steps = Steps(path);
        var holders = new List<object>();
        Type type;
        Walk(steps, holders, out type);
        // A bare name has no holder to write into.
        if (holders.Count == 0) throw new Unknown(path);
        object value = null;
        bool first = true;
        // Writes from the last step backwards. A struct holder is a copy, so it is written in turn
        // into its own holder. "Ball.transform.position.x" sets x on a Vector3, then position on
        // the Transform, and stops there.
        for (int i = holders.Count - 1; i >= 0; i--)
        {
            // holders covers the last holders.Count steps, so this offset equals the walk's start
            // plus i.
            object holder = holders[i], step = steps[steps.Count - holders.Count + i];
            if (step is int) { if (first) value = Convert(text, ((IList)holder)[(int)step].GetType()); ((IList)holder)[(int)step] = value; }
            else
            {
                MemberInfo member = Member(holder != null ? holder.GetType() : StaticType(steps), (string)step);
                var f = member as FieldInfo;
                var p = member as PropertyInfo;
                // No field, a property without a setter, a readonly field or a const.
                if (f == null && (p == null || p.GetSetMethod() == null) || f != null && (f.IsInitOnly || f.IsLiteral))
                    throw new Unknown(step + " (read-only)");
                // Checked before anything is converted or written.
                CheckStore(member);
                // Only the innermost step converts the text; outer steps write back the updated
                // struct.
                if (first) value = Convert(text, f != null ? f.FieldType : p.PropertyType);
                bool isStatic = f != null ? f.IsStatic : p.GetSetMethod().IsStatic;
                if (f != null) f.SetValue(isStatic ? null : holder, value); else p.SetValue(isStatic ? null : holder, value);
            }
            first = false;
            // Only value-type holders need writing back; a reference holder, or null for a static
            // member, ends it.
            if (holder == null || !holder.GetType().IsValueType) return;
            value = holder;
        }
    }

    static Type StaticType(List<object> steps)
    {
        Type t;
        Types.TryGetValue((string)steps[0], out t);
        return t;
    }

    static object Convert(string s, Type t)
    {
        // String comes first, so "null" stays literal text for string targets.
        if (t == typeof(string)) return s;
        if (s == "null" && !t.IsValueType) return null;
        if (t.IsEnum) return Parse(t, s);
        // Numbers use the invariant culture, so "1.5" is read with a dot.
        if (typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(s, t, Inv);
        if (t == typeof(GameObject)) return Find(s);
        if (typeof(Component).IsAssignableFrom(t)) return Find(s).GetComponent(t);
        if (!t.IsValueType) throw new Unknown(s);
        // Other structs take comma-separated values into their public fields in the order
        // reflection lists them; fields not given keep their defaults.
        object box = Activator.CreateInstance(t);
        FieldInfo[] fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
        string[] parts = s.Split(',');
        for (int i = 0; i < parts.Length; i++)
            fields[i].SetValue(box, System.Convert.ChangeType(parts[i].Trim(), fields[i].FieldType, Inv));
        return box;
    }

    static object Parse(Type enumType, string name)
    {
        try { return Enum.Parse(enumType, name, true); }
        catch (ArgumentException) { throw new Unknown(name); }
    }

    static string Format(object v)
    {
        // A destroyed Unity object prints as "null".
        if (v == null || v is UnityEngine.Object && (UnityEngine.Object)v == null) return "null";
        // Unity objects print by ToString before the IEnumerable check, so a Transform does not
        // list its children.
        if (v is string || v is UnityEngine.Object) return v.ToString();
        if (v is IDictionary)
        {
            var entries = new List<string>();
            foreach (DictionaryEntry e in (IDictionary)v) entries.Add(Format(e.Key) + ": " + Format(e.Value));
            return "{" + string.Join(", ", entries) + "}";
        }
        if (v is IEnumerable) return "[" + string.Join(", ", ((IEnumerable)v).Cast<object>().Select(Format)) + "]";
        if (v is IFormattable) return ((IFormattable)v).ToString(null, Inv);
        return v.ToString();
    }
}
