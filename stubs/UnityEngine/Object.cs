// Part of the Unity engine stand-in: Object, GameObject, Component, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using H = UnityEngine.EngineHost;

namespace UnityEngine;

public class Object
{
    string n = "";
    internal bool dead, keep;
    public virtual string name { get => n; set => n = value; }

    public static void Destroy(Object obj, float t = 0)
    {
        if (obj is not null) H.doomed.Add((obj, H.t + t));
    }

    public static void DontDestroyOnLoad(Object obj) { if (obj is not null) obj.keep = true; }

    public static Object FindObjectOfType(Type t)
    {
        foreach (var g in H.objects)
            if (g.activeInHierarchy)
                foreach (var c in g.comps)
                    if (!c.dead && t.IsInstanceOfType(c)) return c;
        return null;
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

    public static Object Instantiate(Object original)
    {
        var g = original as GameObject ?? (original as Component)?.gameObject;
        if (g is null) return (Object)original.MemberwiseClone();
        var c = Copy(g, null);
        c.name = g.name + "(Clone)";
        H.Wake(c);
        return original is Component k ? c.comps[g.comps.IndexOf(k)] : c;
    }

    static GameObject Copy(GameObject g, Transform parent)
    {
        var c = new GameObject(g.name) { active = g.active };
        if (parent is not null) c.transform.parent = parent;
        c.transform.position = g.transform.position;
        foreach (var k in g.comps.Skip(1)) c.Attach(k.GetType(), k);
        foreach (var k in g.transform.kids) Copy(k.gameObject, c.transform);
        return c;
    }

    public static bool operator ==(Object a, Object b)
    {
        bool x = a is null || a.dead, y = b is null || b.dead;
        return x || y ? x && y : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;
    public override bool Equals(object o) => this == o as Object;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name;
}

public class GameObject : Object
{
    internal List<Component> comps = new();
    internal bool active = true, scene;
    public Transform transform { get; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, true) { }

    internal GameObject(string name, bool inScene)
    {
        this.name = name;
        scene = inScene;
        comps.Add(transform = new Transform { gameObject = this });
        if (inScene) H.objects.Add(this);
    }

    public void SetActive(bool value)
    {
        active = value;
        H.Wake(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type t)
    {
        var c = Attach(t, null);
        c.OnAdded();
        if (c is MonoBehaviour m) H.Awake(m);
        return c;
    }

    internal Component Attach(Type t, Component src)
    {
        var c = (Component)Activator.CreateInstance(t, true);
        if (src is null)
        {
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.FieldType.IsArray && !f.IsDefined(typeof(NonSerializedAttribute)) && f.GetValue(c) == null)
                    f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        }
        else
        {
            for (var k = t; k != typeof(Component); k = k.BaseType)
                if (k != typeof(MonoBehaviour))
                    foreach (var f in k.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                        f.SetValue(c, f.GetValue(src));
        }
        c.gameObject = this;
        comps.Add(c);
        if (scene && c is MonoBehaviour m) H.behaviours.Add(m);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type t) => comps.Find(t.IsInstanceOfType);
    public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

    public static GameObject Find(string name) => H.objects.Find(g => g.name == name && g.activeInHierarchy);

    public void SendMessage(string methodName, object value = null)
    {
        bool got = false;
        foreach (var c in comps.OfType<MonoBehaviour>().ToArray())
        {
            var m = H.Method(c.GetType(), methodName);
            if (m != null) { got = true; H.Call(c, m, value); }
        }
        if (!got) Debug.Log("SendMessage " + methodName + " has no receiver on " + name);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject?.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type t) => gameObject.GetComponent(t);
    public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    internal virtual void OnAdded() { }
}

public class Transform : Component, IEnumerable
{
    internal List<Transform> kids = new();
    internal Transform p;
    public Vector3 position;
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    public Transform Find(string childName) => kids.Find(k => k.name == childName);
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

    public Transform parent
    {
        get => p;
        set
        {
            p?.kids.Remove(this);
            p = value;
            p?.kids.Add(this);
            H.Wake(gameObject);
        }
    }
}
