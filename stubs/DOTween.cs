// Stand-in for DOTween, not the library: own code written from GUIManager's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using N = System.Numerics;

namespace DG.Tweening;

/// <summary>
/// Only five of DOTween's many ease types.
/// </summary>
public enum Ease { Linear, OutQuad, OutCubic, OutBack, InBack }

public class Tween {
    internal float duration, elapsed;
    internal bool unscaled, done;
    internal Ease ease = Ease.OutQuad;
    internal object target;
    internal Func<N.Vector3> getter;
    internal Action<N.Vector3> setter;
    internal N.Vector3 from, end;
    internal Action onComplete;

    internal Tween(float duration, object target = null, Func<N.Vector3> getter = null, Action<N.Vector3> setter = null, N.Vector3 end = default) {
        this.duration = duration;
        this.target = target;
        this.getter = getter;
        this.setter = setter;
        this.end = end;
        DOTween.Play(this);
    }

    internal static float Eased(Ease ease, float t) => ease switch {
        Ease.Linear => t,
        Ease.OutCubic => 1 - MathF.Pow(1 - t, 3),
        Ease.OutBack => 1 + 2.70158f * MathF.Pow(t - 1, 3) + 1.70158f * MathF.Pow(t - 1, 2),
        Ease.InBack => 2.70158f * t * t * t - 1.70158f * t * t,
        _ => t * (2 - t)
    };

    // Takes the start value on the first call, then sets the value that the tween has at that time.
    internal virtual void Goto(float time) {
        if(done)
            return;
        from = getter?.Invoke() ?? from;
        getter = null;
        float t = duration > 0 ? Math.Min(time / duration, 1) : 1;
        setter?.Invoke(N.Vector3.Lerp(from, end, Eased(ease, t)));
        if(t >= 1) {
            done = true;
            onComplete?.Invoke();
        }
    }
}

public class Sequence : Tween {
    readonly List<(float at, Tween tween)> items = new();
    float lastAt;

    internal Sequence() : base(0) {
        ease = Ease.Linear;
    }

    public Sequence Insert(float atPosition, Tween tween) {
        DOTween.active.Remove(tween);
        items.Add((lastAt = atPosition, tween));
        duration = Math.Max(duration, atPosition + tween.duration);
        return this;
    }

    public Sequence Append(Tween tween) => Insert(duration, tween);
    public Sequence Join(Tween tween) => Insert(lastAt, tween);
    public Sequence AppendInterval(float interval) {
        duration += interval;
        return this;
    }
    public Sequence InsertCallback(float atPosition, Action callback) => Insert(atPosition, new Tween(0) { onComplete = callback });
    public Sequence AppendCallback(Action callback) => InsertCallback(duration, callback);
    public Sequence PrependCallback(Action callback) => InsertCallback(0, callback);

    internal override void Goto(float time) {
        float local = duration > 0 ? Eased(ease, Math.Min(time / duration, 1)) * duration : 0;
        foreach(var (at, tween) in items)
            if(local >= at)
                tween.Goto(local - at);
        base.Goto(time);
    }
}

public static class DOTween {
    internal static readonly List<Tween> active = new();
    static Runner runner;

    internal static void Play(Tween tween) {
        if(runner == null) {
            var go = new GameObject();
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        active.Add(tween);
    }

    public static Sequence Sequence() => new Sequence();

    public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) {
        return new Tween(duration, null, () => new N.Vector3(getter()), v => setter(v.X), new N.Vector3(endValue));
    }

    class Runner : MonoBehaviour {
        void Update() {
            foreach(var tween in active.ToArray()) {
                tween.elapsed += tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                tween.Goto(tween.elapsed);
            }
            active.RemoveAll(t => t.done);
        }
    }
}

public static class ShortcutExtensions {
    public static Tween DOScale(this Transform t, float endValue, float duration) => new Tween(duration, t, () => t.localScale, v => t.localScale = v, new N.Vector3(endValue));
    public static Tween DOLocalMoveX(this Transform t, float endValue, float duration) => new Tween(duration, t, () => t.localPosition, v => t.localPosition.x = v.X, new N.Vector3(endValue));
    public static Tween DOLocalMoveZ(this Transform t, float endValue, float duration) => new Tween(duration, t, () => t.localPosition, v => t.localPosition.z = v.Z, new N.Vector3(endValue));
    public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration) => new Tween(duration, t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue);
    public static int DOKill(this Transform t) => DOTween.active.RemoveAll(tween => tween.target == t);

    public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween {
        tween.unscaled = isIndependentUpdate;
        return tween;
    }

    public static T SetEase<T>(this T tween, Ease ease) where T : Tween {
        tween.ease = ease;
        return tween;
    }

    public static T OnComplete<T>(this T tween, Action action) where T : Tween {
        tween.onComplete = action;
        return tween;
    }
}
