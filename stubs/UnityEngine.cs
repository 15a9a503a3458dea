// Stand-in for the Unity engine, not the engine: the members called here, and a frame loop (Engine.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public static class Engine {
    static readonly List<MonoBehaviour> behaviours = new();
    static float fixedTime;
    internal static int frameCount;

    internal static void Add(MonoBehaviour behaviour) {
        behaviours.Add(behaviour);
        // Awake runs as soon as a component is added, even on an inactive object; Unity waits
        // until the object is activated.
        behaviour.Send("Awake");
    }

    /// <summary>
    /// Scene objects only leave the frame loop and stay usable; Unity destroys them, and destroyed
    /// objects then compare equal to null.
    /// </summary>
    internal static void DropScene() => behaviours.RemoveAll(b => !b.gameObject.kept);

    static List<MonoBehaviour> Live() => behaviours.FindAll(b => b.enabled && b.gameObject.activeSelf);

    // Runs one frame of the given length in seconds.
    public static void Frame(float seconds) {
        frameCount++;
        Time.unscaledDeltaTime = seconds;
        SceneManagement.SceneManager.Tick();
        foreach(var b in Live().FindAll(b => !b.started)) {
            b.started = true;
            b.Send("Start");
        }
        for(fixedTime += seconds * Time.timeScale; fixedTime >= 0.02f; fixedTime -= 0.02f) {
            Time.deltaTime = 0.02f;
            SendAll("FixedUpdate");
        }
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        SendAll("Update");
        Live().ForEach(b => b.Resume());
    }

    static void SendAll(string message) {
        foreach(var b in Live().FindAll(b => b.started))
            b.Send(message);
    }
}

public static class Time {
    public static float timeScale = 1, deltaTime, unscaledDeltaTime, time;
}

public static class Mathf {
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public static class Application {
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
}

public static class PlayerPrefs {
    /// <summary>
    /// Held in memory for the process only, whereas Unity's PlayerPrefs persist between runs.
    /// </summary>
    static readonly Dictionary<string, int> ints = new();

    public static int GetInt(string key) => ints.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => ints[key] = value;
}

public class Object {
    internal bool kept;

    /// <summary>
    /// Marks only the object passed, and a behaviour is kept only when its GameObject is marked;
    /// Unity keeps the whole object when it is given a component.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) => target.kept = true;
}

public class GameObject : Object {
    public Transform transform;
    public bool activeSelf = true;

    public GameObject() {
        transform = new Transform { gameObject = this };
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new() {
        var component = new T { gameObject = this };
        if(component is MonoBehaviour behaviour)
            Engine.Add(behaviour);
        return component;
    }
}

public class Component : Object {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    internal bool started;
    readonly List<Coroutine> routines = new();

    internal void Send(string message) {
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public Coroutine StartCoroutine(IEnumerator routine) {
        var coroutine = new Coroutine { routine = routine };
        coroutine.Step();
        routines.Add(coroutine);
        return coroutine;
    }

    internal void Resume() {
        foreach(var coroutine in routines.ToArray())
            if(coroutine.Ready)
                coroutine.Step();
        routines.RemoveAll(c => c.done);
    }
}

public class Coroutine {
    internal IEnumerator routine;
    internal bool done;
    int frame;
    float until;

    internal bool Ready => !done && Engine.frameCount > frame && Time.time >= until
        && !(routine.Current is Coroutine inner && !inner.done);

    internal void Step() {
        frame = Engine.frameCount;
        done = !routine.MoveNext();
        if(routine.Current is WaitForSeconds wait)
            until = Time.time + wait.seconds;
    }
}

public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) {
        this.seconds = seconds;
    }
}

/// <summary>
/// Resumes after the next frame's Update, like a plain yield, not at the end of the current frame
/// as in Unity.
/// </summary>
public class WaitForEndOfFrame { }

public class AsyncOperation {
    public float progress;
    public bool allowSceneActivation = true;
}

// No hierarchy: every transform is a root, so its position and rotation are its local ones.
public class Transform : Component {
    public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 position {
        get => localPosition;
        set => localPosition = value;
    }
    public Quaternion rotation {
        get => localRotation;
        set => localRotation = value;
    }
    public Vector3 localEulerAngles {
        get => localRotation.eulerAngles;
        set => localRotation = Quaternion.Euler(value);
    }
    public Vector3 forward => rotation * new Vector3(0, 0, 1);

    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
}

public class RectTransform : Transform { }

public class Camera : Behaviour {
    public static Camera main;

    public Camera() {
        // The first Camera ever made, not the enabled one tagged MainCamera as in Unity.
        main ??= this;
    }
}

public class CanvasGroup : Component {
    public float alpha = 1;
    public bool interactable = true, blocksRaycasts = true;
}

public class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
}

public class SpaceAttribute : Attribute { }

public struct Vector2 {
    public float x, y;

    public static Vector2 zero => default;

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => default;
    public static Vector3 up => new Vector3(0, 1, 0);
    /// <summary>
    /// A zero vector gives NaN components here, whereas Unity returns zero.
    /// </summary>
    public Vector3 normalized => N.Vector3.Normalize(this);

    public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    public static Vector3 operator -(Vector3 v) => -(N.Vector3)v;
    public static Vector3 operator *(Vector3 v, float f) => (N.Vector3)v * f;

    // A critically damped spring towards target that reaches it in about smoothTime seconds.
    public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime) {
        float omega = 2 / smoothTime, x = omega * Time.deltaTime;
        float decay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
        N.Vector3 change = (N.Vector3)current - target, step = ((N.Vector3)velocity + change * omega) * Time.deltaTime;
        velocity = ((N.Vector3)velocity - step * omega) * decay;
        return (N.Vector3)target + (change + step) * decay;
    }
}

public struct Quaternion {
    const float Deg = MathF.PI / 180;
    N.Quaternion q;

    public static Quaternion identity => N.Quaternion.Identity;

    public static implicit operator Quaternion(N.Quaternion q) => new Quaternion { q = q };
    public static Vector3 operator *(Quaternion r, Vector3 v) => N.Vector3.Transform(v, r.q);

    // Turns about z, then x, then y, as Euler builds them.
    public Vector3 eulerAngles => new Vector3(MathF.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1)),
        MathF.Atan2(2 * (q.X * q.Z + q.W * q.Y), 1 - 2 * (q.X * q.X + q.Y * q.Y)),
        MathF.Atan2(2 * (q.X * q.Y + q.W * q.Z), 1 - 2 * (q.X * q.X + q.Z * q.Z))) * (1 / Deg);

    public static Quaternion Euler(Vector3 euler) => N.Quaternion.CreateFromYawPitchRoll(euler.y * Deg, euler.x * Deg, euler.z * Deg);
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1));

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
        N.Vector3 z = N.Vector3.Normalize(forward), x = N.Vector3.Normalize(N.Vector3.Cross(upwards, z)), y = N.Vector3.Cross(z, x);
        return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1));
    }
}
