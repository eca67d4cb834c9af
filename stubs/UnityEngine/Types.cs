// Part of the Unity engine stand-in: value types, renderers, assets, audio, Time, Random, Debug.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 up => new(0, 1);
    public static Vector2 zero => new();
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new();
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color red => new(1, 0, 0);
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color clear => new(0, 0, 0, 0);
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public class Renderer : Component { public bool enabled = true; }

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
}

public class Collider2D : Behaviour { }

public class BoxCollider2D : Collider2D
{
    public Vector2 size;

    internal override void OnAdded()
    {
        var s = GetComponent<SpriteRenderer>()?.sprite;
        if (s is not null) size = new(s.rect.width, s.rect.height);
    }
}

public class TextMesh : Component
{
    public string text;
    public Color color = Color.white;
}

public class TextAsset : Object
{
    public string text { get; }
    public TextAsset(string text) { this.text = text; }
}

public class Texture2D : Object
{
    public int width { get; private set; }
    public int height { get; private set; }
    public Texture2D(int width, int height) { this.width = width; this.height = height; }

    public bool LoadImage(byte[] data)
    {
        if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
        width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
        height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
        return true;
    }
}

public class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect, pivot = pivot };
}

public class AudioClip : Object
{
    public float length { get; private set; }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new() { name = name, length = (float)lengthSamples / frequency };
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop, mute;
    public float volume = 1;
    bool on;
    double start;
    public bool isPlaying => on && clip is not null && (loop || EngineHost.t < start + clip.length);
    public void Play() { on = true; start = EngineHost.t; }
    public void Stop() => on = false;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time => (float)EngineHost.t;
    public static int frameCount { get; internal set; }
}

public static class Random
{
    static System.Random r = new();
    public static void InitState(int seed) => r = new(seed);
    public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
    public static int Range(int min, int max) => max > min ? r.Next(min, max) : min;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}
