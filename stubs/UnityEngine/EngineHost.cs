// Part of the Unity engine stand-in: the scene registry and the host entry that runs frames (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class EngineHost
{
    internal static List<GameObject> objects = new();
    internal static List<MonoBehaviour> behaviours = new();
    internal static List<Coroutine> routines = new();
    internal static List<(MonoBehaviour m, string n, double due)> invokes = new();
    internal static List<(Object o, double due)> doomed = new();
    internal static double t;
    static Dictionary<(Type, string), MethodInfo> methods = new();

    public static IEnumerable<GameObject> AllObjects => objects.ToArray();

    public static void Step(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        t += deltaTime;
        Time.frameCount++;
        foreach (var m in behaviours.ToArray())
            if (m.awoken && !m.started && Live(m)) { m.started = true; Send(m, "Start"); }
        foreach (var m in behaviours.ToArray())
            if (m.started && Live(m)) Send(m, "Update");
        foreach (var c in routines.ToArray())
            if (!c.finished && c.frame < Time.frameCount && Ready(c)) Advance(c);
        routines.RemoveAll(c => c.finished);
        foreach (var i in invokes.ToArray())
            if (i.due <= t && invokes.Remove(i) && !i.m.dead) Send(i.m, i.n);
        foreach (var d in doomed.ToArray())
            if (d.due <= t && doomed.Remove(d)) Kill(d.o);
    }

    public static void SendPause(bool paused) { foreach (var m in behaviours.ToArray()) if (!m.dead) Send(m, "OnApplicationPause", paused); }
    public static void SendQuit() { foreach (var m in behaviours.ToArray()) if (!m.dead) Send(m, "OnApplicationQuit"); }

    public static void Reset()
    {
        foreach (var g in objects.ToArray()) Kill(g);
        routines.Clear();
        invokes.Clear();
        doomed.Clear();
        Resources.cache.Clear();
        PlayerPrefs.d = null;
        Application.openedURLs.Clear();
        Application.loadedLevelName = "";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        t = Time.deltaTime = Time.frameCount = 0;
    }

    static bool Live(MonoBehaviour m) => !m.dead && m.enabled && m.gameObject.activeInHierarchy;

    internal static void Awake(MonoBehaviour m)
    {
        if (!m.awoken && !m.dead && m.gameObject.scene && m.gameObject.activeInHierarchy) { m.awoken = true; Send(m, "Awake"); }
    }

    internal static void Wake(GameObject g)
    {
        if (!g.scene || !g.activeInHierarchy) return;
        foreach (var m in g.comps.OfType<MonoBehaviour>().ToArray()) Awake(m);
        foreach (var k in g.transform.kids.ToArray()) Wake(k.gameObject);
    }

    internal static void Kill(Object o)
    {
        if (o is null || o.dead || o is Transform) return;
        o.dead = true;
        if (o is GameObject g)
        {
            foreach (var k in g.transform.kids.ToArray()) Kill(k.gameObject);
            foreach (var c in g.comps) { c.dead = true; if (c is MonoBehaviour m) behaviours.Remove(m); }
            g.transform.p?.kids.Remove(g.transform);
            objects.Remove(g);
        }
        else if (o is Component c)
        {
            c.gameObject.comps.Remove(c);
            if (c is MonoBehaviour m) behaviours.Remove(m);
        }
    }

    internal static MethodInfo Method(Type t, string n)
    {
        if (!methods.TryGetValue((t, n), out var r))
            for (var k = t; k != null && r == null; k = k.BaseType)
                r = methods[(t, n)] = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == n && !x.IsGenericMethodDefinition && x.GetParameters().Count(p => !p.IsOptional) < 2);
        return r;
    }

    static void Send(MonoBehaviour m, string n, object v = null)
    {
        var mi = Method(m.GetType(), n);
        if (mi != null) Call(m, mi, v);
    }

    internal static void Call(Component c, MethodInfo m, object v)
    {
        var ps = m.GetParameters();
        var a = new object[ps.Length];
        for (int i = 0; i < a.Length; i++) a[i] = i == 0 && v != null ? v : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
        try { if (m.Invoke(c, a) is IEnumerator e && c is MonoBehaviour b) b.StartCoroutine(e); }
        catch (Exception e) { Fail(e); }
    }

    static void Fail(Exception e) => Console.WriteLine("Exception: " + (e is TargetInvocationException { InnerException: { } x } ? x : e));

    internal static void Advance(Coroutine c)
    {
        c.frame = Time.frameCount;
        object y;
        try
        {
            if (c.o.dead || !c.e.MoveNext()) { End(c); return; }
            y = c.e.Current;
        }
        catch (Exception e) { Fail(e); End(c); return; }
        if (y is IEnumerator n) y = c.o.StartCoroutine(n);
        if (y is WaitForSeconds s) c.until = t + s.s;
        if (y is Coroutine k && !k.finished) k.waiter = c;
        c.w = y;
    }

    static void End(Coroutine c)
    {
        c.finished = true;
        if (c.waiter is { finished: false } w && ReferenceEquals(w.w, c) && Ready(w)) Advance(w);
    }

    static bool Ready(Coroutine c) => c.o.dead || c.o.gameObject.activeInHierarchy && c.w switch
    {
        WaitForSeconds => t >= c.until,
        Coroutine k => k.finished,
        WWW w => w.isDone,
        _ => true
    };
}
