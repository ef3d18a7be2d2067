// Stand-in for the Unity engine (UnityEngine): only the members the scripts call, plus Engine, a
// player loop for the host. It renders, plays and loads nothing for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class Object
{
    public string name;
    bool destroyed;
    public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;
    public static void Destroy(Object obj)
    {
        // Marks the object destroyed at once, unlike Unity, which destroys it after the current
        // frame's updates; a GameObject here also takes down only its own components, whereas
        // Unity also destroys its child GameObjects.
        obj.destroyed = true;
        if (obj is GameObject go) go.components.ForEach(c => c.destroyed = true);
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public Transform transform { get; }
    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }
    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this, name = name };
        components.Add(c);
        return c;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() =>
        transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
}

// Local and world values are the same pose: there is no parent-space maths.
public class Transform : Component
{
    readonly List<Transform> children = new();
    public Vector3 position { get; set; }
    public Quaternion rotation { get; set; } = Quaternion.identity;
    public Vector3 localPosition { get => position; set => position = value; }
    public Quaternion localRotation { get => rotation; set => rotation = value; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
    public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers);
    /// <summary>
    /// Only adds the child to the new parent's list; unlike Unity, a former parent keeps it as
    /// well.
    /// </summary>
    public void SetParent(Transform parent) => parent.children.Add(this);
    internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName));
    public void StartCoroutine(IEnumerator routine)
    {
        var steps = Engine.Steps(routine);
        if (steps.MoveNext()) Engine.routines.Add((this, steps));
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

// Not in the engine's API: the host builds the level with buildScene and runs frames with Frame.
public static class Engine
{
    public static Action<int> buildScene;
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<(MonoBehaviour owner, IEnumerator steps)> routines = new();
    static readonly HashSet<MonoBehaviour> started = new();
    internal static int? sceneToLoad;

    // Unrolls a routine, the routines it yields and its waits into one step a frame.
    internal static IEnumerator Steps(IEnumerator routine)
    {
        while (routine.MoveNext())
        {
            if (routine.Current is IEnumerator inner)
                for (var steps = Steps(inner); steps.MoveNext();) yield return null;
            else if (routine.Current is WaitForSeconds wait)
                for (float until = Time.time + wait.seconds; Time.time < until;) yield return null;
            else
                yield return null;
        }
    }

    internal static object Call(object target, string method) => target.GetType()
        .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);

    // Destroys every GameObject and builds the scene anew.
    public static void Load(int buildIndex)
    {
        objects.ToList().ForEach(Object.Destroy);
        objects.Clear();
        started.Clear();
        SceneManagement.SceneManager.activeIndex = buildIndex;
        buildScene(buildIndex);
    }

    // One frame: Start on new behaviours, Update on enabled ones, then the coroutines.
    public static void Frame(float deltaTime, params string[] pressed)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        Input.pressed = new(pressed);
        var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        // Start is called once on every new behaviour, enabled or not, unlike Unity, which calls
        // it only when the script is enabled.
        foreach (var b in behaviours.Where(started.Add).ToList()) Call(b, "Start");
        foreach (var b in behaviours.Where(b => b && b.enabled)) Call(b, "Update");
        foreach (var r in routines.ToList())
            if (!r.owner || !r.steps.MoveNext()) routines.Remove(r);
        Input.pressed.Clear();
        if (sceneToLoad is int index) { sceneToLoad = null; Load(index); }
    }
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public enum KeyCode { P, R, JoystickButton7 }

public static class Input
{
    internal static HashSet<string> pressed = new();
    public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
}

public static class Application
{
    public static bool isEditor;
    public static event Action quitting;
    /// <summary>
    /// Raises quitting even when isEditor is set, unlike Unity, where Quit is ignored in the
    /// editor.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
}

public static class Mathf
{
    public static float Sin(float f) => MathF.Sin(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public static class Random
{
    public static Vector3 insideUnitSphere
    {
        get
        {
            var r = System.Random.Shared;
            Vector3 p;
            do p = new Vector3(r.NextSingle() * 2 - 1, r.NextSingle() * 2 - 1, r.NextSingle() * 2 - 1);
            while (p.sqrMagnitude > 1);
            return p;
        }
    }
}

public struct Vector3
{
    internal N.Vector3 v;
    public Vector3(float x, float y, float z) { v = new N.Vector3(x, y, z); }
    public float x => v.X;
    public float y => v.Y;
    public float z => v.Z;
    public float sqrMagnitude => v.LengthSquared();
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new() { v = a.v + b.v };
    public static Vector3 operator -(Vector3 a, Vector3 b) => new() { v = a.v - b.v };
    public static Vector3 operator *(Vector3 a, float f) => new() { v = a.v * f };
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new() { v = N.Vector3.Lerp(a.v, b.v, t) };
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

// The engine's conventions: y up, z forward, Euler turns about z, then x, then y.
public struct Quaternion
{
    internal N.Quaternion q;
    public static Quaternion identity => new() { q = N.Quaternion.Identity };
    public static Quaternion Euler(float x, float y, float z) =>
        new() { q = N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180) };
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new() { q = N.Quaternion.Lerp(a.q, b.q, t) };
    public static float Angle(Quaternion a, Quaternion b) =>
        MathF.Acos(Math.Min(Math.Abs(N.Quaternion.Dot(a.q, b.q)), 1)) * 360 / MathF.PI;
    public static Quaternion LookRotation(Vector3 forward, Vector3 up)
    {
        if (forward.sqrMagnitude == 0) return identity;
        var z = N.Vector3.Normalize(forward.v);
        var x = N.Vector3.Normalize(N.Vector3.Cross(up.v, z));
        var y = N.Vector3.Cross(z, x);
        var m = new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
        return new() { q = N.Quaternion.CreateFromRotationMatrix(m) };
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };
    public static Vector3 operator *(Quaternion a, Vector3 v) => new() { v = N.Vector3.Transform(v.v, a.q) };
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Rect
{
    /// <summary>
    /// Keeps none of its values, unlike Unity's Rect.
    /// </summary>
    public Rect(float x, float y, float width, float height) { }
}

public struct Keyframe
{
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
}

// Linear between keys.
public class AnimationCurve
{
    readonly Keyframe[] keys;
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
    public float Evaluate(float t)
    {
        if (t <= keys[0].time) return keys[0].value;
        for (int k = 1; k < keys.Length; k++)
            if (t <= keys[k].time)
                return Mathf.Lerp(keys[k - 1].value, keys[k].value, (t - keys[k - 1].time) / (keys[k].time - keys[k - 1].time));
        return keys[keys.Length - 1].value;
    }
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    public float volume = 1;
    public AudioClip lastPlayed;
    public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
}

public class MeshRenderer : Behaviour { }

public class Material : Object
{
    readonly Dictionary<string, object> values = new();
    public void SetFloat(string property, float value) => values[property] = value;
    public void SetTexture(string property, Texture value) => values[property] = value;
    public float GetFloat(string property) => values.TryGetValue(property, out var v) ? (float)v : 0;
    public Texture GetTexture(string property) => values.TryGetValue(property, out var v) ? (Texture)v : null;
}

// No pixels: a texture holds the pose of the camera that rendered it.
public class Texture : Object
{
    public (Vector3 position, Quaternion rotation) shot;
}

public class RenderTexture : Texture
{
    public static RenderTexture active;
    public RenderTexture(int width, int height, int depth) { }
}

public enum TextureFormat { RGB24 }

public class Texture2D : Texture
{
    public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
    public void ReadPixels(Rect source, int destX, int destY)
    {
        if (RenderTexture.active != null) shot = RenderTexture.active.shot;
    }
    public void Apply() { }
}

public class Camera : Behaviour
{
    public RenderTexture targetTexture;
    /// <summary>
    /// With no targetTexture this throws, unlike Unity, where the camera renders to the screen.
    /// </summary>
    public void Render() => targetTexture.shot = (transform.position, transform.rotation);
}
