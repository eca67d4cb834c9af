// Part of the Unity engine stand-in: the Android bridge, dispatching to C# classes named as the Java classes.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class AndroidJavaException : Exception
{
    public AndroidJavaException(string message) : base(message) { }
}

public class AndroidJavaObject : IDisposable
{
    internal readonly Type t;
    internal readonly object o;

    public AndroidJavaObject(string className, params object[] args) : this(Find(className), null)
    {
        try { o = Activator.CreateInstance(t, Fix(args)); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    internal AndroidJavaObject(Type type, object obj) { t = type; o = obj; }

    internal static Type Find(string n) =>
        AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(x => x != null)
        ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + n);

    static object[] Fix(object[] a) =>
        (a == null ? new object[] { null } : a.GetType() != typeof(object[]) ? new object[] { a } : a)
        .Select(x => x is AndroidJavaObject j ? j.o : x).ToArray();

    object Run(string n, object[] args, bool stat)
    {
        var a = Fix(args);
        var m = t.GetMethods(BindingFlags.Public | BindingFlags.FlattenHierarchy | (stat ? BindingFlags.Static : BindingFlags.Instance))
            .FirstOrDefault(x => x.Name == n && x.GetParameters().Length == a.Length)
            ?? throw new AndroidJavaException("java.lang.NoSuchMethodError: " + t.FullName + "." + n);
        try { return m.Invoke(stat ? null : o, a); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    static T As<T>(object r) =>
        typeof(T) == typeof(AndroidJavaObject) ? (T)(object)(r == null ? null : new AndroidJavaObject(r.GetType(), r))
        : r is T v ? v : r == null ? default : (T)Convert.ChangeType(r, typeof(T));

    public void Call(string methodName, params object[] args) => Run(methodName, args, false);
    public T Call<T>(string methodName, params object[] args) => As<T>(Run(methodName, args, false));
    public void CallStatic(string methodName, params object[] args) => Run(methodName, args, true);
    public T CallStatic<T>(string methodName, params object[] args) => As<T>(Run(methodName, args, true));

    public T GetStatic<T>(string fieldName)
    {
        const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        var p = t.GetProperty(fieldName, f);
        var v = t.GetField(fieldName, f) is { } x ? x.GetValue(null)
            : p != null ? p.GetValue(null) : throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName);
        return As<T>(v);
    }

    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(Find(className), null) { }
}
