// Part of the Unity engine stand-in: Behaviour, MonoBehaviour and coroutines.
using System.Collections;
using H = UnityEngine.EngineHost;

namespace UnityEngine;

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine { e = routine, o = this };
        H.routines.Add(c);
        H.Advance(c);
        return c;
    }

    public void StopAllCoroutines()
    {
        foreach (var c in H.routines) if (ReferenceEquals(c.o, this)) c.finished = true;
    }

    public void Invoke(string methodName, float time) => H.invokes.Add((this, methodName, H.t + time));
    public void CancelInvoke() => H.invokes.RemoveAll(i => ReferenceEquals(i.m, this));
}

public sealed class Coroutine
{
    internal IEnumerator e;
    internal MonoBehaviour o;
    internal Coroutine waiter;
    internal object w;
    internal double until;
    internal int frame;
    internal bool finished;
}

public sealed class WaitForSeconds
{
    internal float s;
    public WaitForSeconds(float seconds) { s = seconds; }
}
