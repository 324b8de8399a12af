// Stand-in for the LeanTween tweening library: tweens of position, scale, rotation, colour and alpha,
// values and delayed calls that really run over the stand-in engine's frames (scaled time), eased,
// and call their callbacks when done. Only the members the game calls.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens started through LeanTween's static methods are kept as LTDescr records in one list, which
/// Update advances on every Engine.FrameWork event with scaled or unscaled delta time. Tweens whose
/// GameObject was destroyed, or whose step throws, are dropped. A record reads its from-values once
/// its delay has passed, then applies the eased progress through a closure. A one-shot tween is
/// removed before its completion callback runs; a tween looped with setLoopClamp wraps its time and
/// never completes. An engine reset empties the list.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo,
    easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc, easeInBack, easeOutBack, easeInOutBack, once, clamp, pingPong
}

public class LTDescr
{
    public int id { get; internal set; }
    public GameObject gameObject { get; internal set; }
    internal float time, delay, passed;
    internal LeanTweenType ease = LeanTweenType.linear, loop = LeanTweenType.once;
    internal Action start;                  // takes the from-values when the tween begins
    internal Action<float> apply;           // sets the eased progress
    internal Action onComplete;
    internal bool started, ignoreTimeScale, backwards;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setOnComplete(Action callback) { onComplete = callback; return this; }
    public LTDescr setOnComplete(Action<object> callback) { onComplete = () => callback(null); return this; }
    public LTDescr setLoopClamp() { loop = LeanTweenType.clamp; return this; }
    public void cancel(GameObject go) { LeanTween.cancel(go); }

    // One frame's step; whether it is over.
    internal bool Step(float dt)
    {
        passed += dt;
        if (passed < delay) return false;
        if (!started) { started = true; if (start != null) start(); }
        float t = time <= 0f ? 1f : (passed - delay) / time;
        if (t >= 1f && loop != LeanTweenType.once)
        {
            passed = delay + (t - 1f) * time;
            if (loop == LeanTweenType.pingPong) backwards = !backwards;
            t = Math.Min((passed - delay) / time, 1f);
        }
        else if (t > 1f) t = 1f;
        if (apply != null) apply(LeanTween.Ease(ease, backwards ? 1f - t : t));
        return t >= 1f && loop == LeanTweenType.once;
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween()
    {
        Engine.FrameWork += Update;
        Engine.Resetting += () => tweens.Clear();
    }

    static void Update()
    {
        foreach (var t in tweens.ToArray())
        {
            if (!tweens.Contains(t)) continue;
            if (!ReferenceEquals(t.gameObject, null) && t.gameObject == null) { tweens.Remove(t); continue; }   // its object was destroyed
            bool done;
            try { done = t.Step(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
            catch (Exception e) { tweens.Remove(t); Debug.LogException(e); continue; }
            if (!done) continue;
            tweens.Remove(t);
            if (t.onComplete != null)
            {
                try { t.onComplete(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    static LTDescr Add(GameObject go, float time, Action start, Action<float> apply)
    {
        var d = new LTDescr { id = ++lastId, gameObject = go, time = time, start = start, apply = apply };
        tweens.Add(d);
        return d;
    }

    static LTDescr Vector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        return Add(go, time, () => from = get(), p => set(Vector3.LerpUnclamped(from, to, p)));
    }

    static LTDescr Number(GameObject go, float time, Func<float> get, Action<float> set, float to)
    {
        float from = 0f;
        return Add(go, time, () => from = get(), p => set(from + (to - from) * p));
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Vector(go, time, () => t.position, v => t.position = v, to);
    }

    public static LTDescr move(RectTransform rect, Vector3 to, float time)
    {
        return Vector(rect.gameObject, time, () => rect.anchoredPosition3D, v => rect.anchoredPosition3D = v, to);
    }

    // Along cubic Bezier curves, the points given as start, control, control, end (then control, control, end ...).
    public static LTDescr move(GameObject go, Vector3[] path, float time)
    {
        var t = go.transform;
        int curves = Math.Max(1, (path.Length - 1) / 3);
        return Add(go, time, null, p =>
        {
            float s = Mathf.Clamp01(p) * curves;
            int i = Math.Min((int)s, curves - 1);
            float u = s - i;
            Vector3 a = path[3 * i], b = path[Math.Min(3 * i + 1, path.Length - 1)], c = path[Math.Min(3 * i + 2, path.Length - 1)], d = path[Math.Min(3 * i + 3, path.Length - 1)];
            float v = 1 - u;
            t.position = a * (v * v * v) + b * (3 * v * v * u) + c * (3 * v * u * u) + d * (u * u * u);
        });
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Number(go, time, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), to);
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Number(go, time, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), to);
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Vector(go, time, () => t.localScale, v => t.localScale = v, to);
    }

    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Number(go, time, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), to);
    }

    public static LTDescr rotateZ(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Number(go, time, () => { float z = t.localEulerAngles.z; return z > 180f ? z - 360f : z; },
                      z => { var e = t.localEulerAngles; t.localEulerAngles = new Vector3(e.x, e.y, z); }, to);
    }

    static LTDescr GraphicColor<T>(RectTransform rect, float time, Func<Color, Color> target) where T : Graphic
    {
        var graphics = rect.GetComponents<T>();
        var from = new Color[graphics.Length];
        return Add(rect.gameObject, time, () => { for (int i = 0; i < graphics.Length; i++) from[i] = graphics[i].color; },
                   p => { for (int i = 0; i < graphics.Length; i++) graphics[i].color = LerpColor(from[i], target(from[i]), p); });
    }

    static Color LerpColor(Color a, Color b, float p) { return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p); }

    public static LTDescr alpha(RectTransform rect, float to, float time) { return GraphicColor<Graphic>(rect, time, c => new Color(c.r, c.g, c.b, to)); }
    public static LTDescr textAlpha(RectTransform rect, float to, float time) { return GraphicColor<Text>(rect, time, c => new Color(c.r, c.g, c.b, to)); }
    public static LTDescr color(RectTransform rect, Color to, float time) { return GraphicColor<Graphic>(rect, time, c => to); }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null, null).setOnComplete(callback);
    }

    public static LTDescr delayedCall(float delayTime, Action<object> callback)
    {
        return Add(null, delayTime, null, null).setOnComplete(callback);
    }

    public static void cancel(int uniqueId) { tweens.RemoveAll(t => t.id == uniqueId); }
    public static void cancel(GameObject go) { tweens.RemoveAll(t => ReferenceEquals(t.gameObject, go)); }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float s = 1.70158f, s2 = s * 1.525f;
        const float pi = (float)Math.PI;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
            case LeanTweenType.easeInQuart: return t * t * t * t;
            case LeanTweenType.easeOutQuart: return 1 - (float)Math.Pow(1 - t, 4);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (float)Math.Pow(1 - t, 4);
            case LeanTweenType.easeInSine: return 1 - (float)Math.Cos(t * pi / 2);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * pi / 2);
            case LeanTweenType.easeInOutSine: return (1 - (float)Math.Cos(t * pi)) / 2;
            case LeanTweenType.easeInExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeInOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : (2 - (float)Math.Pow(2, -20 * t + 10)) / 2;
            case LeanTweenType.easeInCirc: return 1 - (float)Math.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeInOutCirc: return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
            case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack: { float u = t - 1; return 1 + u * u * ((s + 1) * u + s); }
            case LeanTweenType.easeInOutBack:
                return t < 0.5f ? (2 * t) * (2 * t) * ((s2 + 1) * 2 * t - s2) / 2
                                : ((2 * t - 2) * (2 * t - 2) * ((s2 + 1) * (2 * t - 2) + s2) + 2) / 2;
            default: return t;
        }
    }
}

public static class LeanTweenExtensions
{
    public static LTDescr LeanScaleX(this GameObject gameObject, float to, float time) { return LeanTween.scaleX(gameObject, to, time); }
}
