// Replacement for the LeanTween library, written for this port from the game's calls: tweens over simulated time with eases, loops, delays, callbacks and cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only some of LeanTween's ease types; the library also has others, such as easeInQuad and
/// easeInOutQuad.
/// </summary>
public enum LeanTweenType
{
    linear, easeOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInSine, easeOutSine, easeInOutSine,
    easeInBack, easeOutBack, easeOutCirc, easeOutElastic, punch
}

/// A cubic Bezier chain: points in groups of four (start, control 1, control 2, end).
public class LTBezierPath
{
    readonly Vector3[] pts;
    public LTBezierPath(Vector3[] pts) { this.pts = (Vector3[])pts.Clone(); }

    public Vector3 point(float ratio)
    {
        int segments = pts.Length / 4;
        if (segments == 0) return pts.Length > 0 ? pts[0] : Vector3.zero;
        float f = Mathf.Clamp01(ratio) * segments;
        int i = Math.Min((int)f, segments - 1);
        float t = f - i, u = 1f - t;
        Vector3 p0 = pts[i * 4], p1 = pts[i * 4 + 1], p2 = pts[i * 4 + 2], p3 = pts[i * 4 + 3];
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }
}

/// One tween: a value read when it starts and written each frame until its time is up.
public class LTDescr
{
    public int id { get; internal set; }
    internal GameObject target;
    internal UnityEngine.Object guard;
    internal Func<Vector4> read;
    internal Action<Vector4> write;
    internal Vector4 from, to;
    internal bool fromSet, angles, done;
    internal float time, delay, passed;
    bool started, reverse;
    int loops, legs;
    LeanTweenType ease = LeanTweenType.linear;
    AnimationCurve curve;
    float overshoot = 1f;
    Action<float> onUpdate;
    Action onComplete;

    public LTDescr setEase(LeanTweenType type) { ease = type; curve = null; return this; }
    public LTDescr setEase(AnimationCurve easeCurve) { curve = easeCurve; return this; }
    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
    public LTDescr setEaseInCubic() { return setEase(LeanTweenType.easeInCubic); }
    public LTDescr setEaseInOutCubic() { return setEase(LeanTweenType.easeInOutCubic); }
    public LTDescr setEaseInSine() { return setEase(LeanTweenType.easeInSine); }
    public LTDescr setEaseOutSine() { return setEase(LeanTweenType.easeOutSine); }
    /// Scales the overshoot of the back eases (1 = the standard 1.70158).
    public LTDescr setOvershoot(float amount) { overshoot = amount; return this; }
    public LTDescr setDelay(float seconds) { delay = seconds; return this; }
    public LTDescr setFrom(float value) { from = new Vector4(value, 0f, 0f, 0f); fromSet = true; return this; }
    public LTDescr setFrom(Vector3 value) { from = value; fromSet = true; return this; }
    /// Goes there and back forever.
    public LTDescr setLoopPingPong() { loops = -1; return this; }
    /// Goes there and back the given number of times (forever when not positive), ending at the start value.
    public LTDescr setLoopPingPong(int times) { loops = times > 0 ? times : -1; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// Advances by dt; true when the tween is over (finished, or its object is gone).
    internal bool Step(float dt)
    {
        if (done || (guard is object && guard == null)) return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            Vector4 current = read();
            if (!fromSet) from = current;
            if (angles)
                to = new Vector4(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z), 0f);
        }
        passed += dt;
        while (passed >= time)
        {
            bool more = loops < 0 || legs < loops * 2 - 1;
            if (loops == 0 || !more || time <= 0f)
            {
                Vector4 final = Value(loops == 0 ? 1f : reverse ? 0f : 1f);
                done = true;
                write(final);
                onUpdate?.Invoke(final.x);
                onComplete?.Invoke();
                return true;
            }
            passed -= time;
            legs++;
            reverse = !reverse;
        }
        Vector4 v = Value(reverse ? 1f - passed / time : passed / time);
        write(v);
        onUpdate?.Invoke(v.x);
        return false;
    }

    Vector4 Value(float ratio)
    {
        float e = curve != null ? curve.Evaluate(ratio) : Ease(ease, ratio, overshoot);
        if (curve == null && ease != LeanTweenType.punch)
        {
            if (e == 1f) return to;
            if (e == 0f) return from;
        }
        return from + (to - from) * e;
    }

    static float Ease(LeanTweenType type, float t, float overshoot)
    {
        if (type != LeanTweenType.punch) { if (t <= 0f) return 0f; if (t >= 1f) return 1f; }
        const float PI = Mathf.PI;
        float s = 1.70158f * overshoot;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: { float u = 1f - t; return 1f - u * u * u; }
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * PI / 2f);
            case LeanTweenType.easeInOutSine: return -(Mathf.Cos(PI * t) - 1f) / 2f;
            case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
            case LeanTweenType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
            case LeanTweenType.easeOutElastic: return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * PI / 3f)) + 1f;
            case LeanTweenType.punch: { float c = Mathf.Clamp01(t); return Mathf.Sin(c * PI * 4.5f) * (1f - c); }
            default: return t;
        }
    }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int nextId = 1;
    static int lastFrame;
    static readonly Action update = Update;

    static void Update()
    {
        // Drops every tween when the frame count falls below the last one seen; LeanTween itself
        // keeps its tweens in that case.
        if (Time.frameCount < lastFrame) tweens.Clear();
        lastFrame = Time.frameCount;
        float dt = Time.deltaTime;
        foreach (var t in tweens.ToArray())
        {
            if (t.done) continue;
            bool over;
            // An exception from one tween is logged and ends only that tween, so the others still
            // run this frame; LeanTween's own update does not catch it.
            try { over = t.Step(dt); }
            catch (Exception ex) { Debug.LogException(ex); over = true; }
            if (over) { t.done = true; tweens.Remove(t); }
        }
    }

    static LTDescr Push(GameObject target, UnityEngine.Object guard, float time, Vector4 to, Func<Vector4> read, Action<Vector4> write)
    {
        if (Time.frameCount < lastFrame) tweens.Clear();
        lastFrame = Time.frameCount;
        FrameHooks.Ensure(update);
        var d = new LTDescr { id = nextId++, target = target, guard = guard ?? target, time = time, to = to, read = read, write = write };
        tweens.Add(d);
        return d;
    }
    static LTDescr Push(GameObject go, float time, Vector4 to, Func<Vector4> read, Action<Vector4> write) { return Push(go, go, time, to, read, write); }
    static Vector4 X(float x) { return new Vector4(x, 0f, 0f, 0f); }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Push(go, time, to, () => t.localScale, v => t.localScale = v);
    }
    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Push(go, time, X(to), () => X(t.localScale.x), v => { var s = t.localScale; s.x = v.x; t.localScale = s; });
    }
    public static LTDescr scaleY(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Push(go, time, X(to), () => X(t.localScale.y), v => { var s = t.localScale; s.y = v.x; t.localScale = s; });
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Push(go, time, to, () => t.position, v => t.position = v);
    }
    /// Keeps the object's z.
    public static LTDescr move(GameObject go, Vector2 to, float time) { return move(go, new Vector3(to.x, to.y, go.transform.position.z), time); }
    /// Moves the anchored position.
    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        return Push(rt.gameObject, rt, time, to, () => rt.anchoredPosition3D, v => rt.anchoredPosition3D = v);
    }
    public static LTDescr move(GameObject go, LTBezierPath path, float time)
    {
        var t = go.transform;
        return Push(go, time, X(1f), () => X(0f), v => t.position = path.point(v.x));
    }
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        return Push(go, time, to, () => t.localPosition, v => t.localPosition = v);
    }
    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Push(go, time, X(to), () => X(t.localPosition.x), v => { var p = t.localPosition; p.x = v.x; t.localPosition = p; });
    }
    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Push(go, time, X(to), () => X(t.localPosition.y), v => { var p = t.localPosition; p.y = v.x; t.localPosition = p; });
    }
    public static LTDescr moveX(GameObject go, float to, float time)
    {
        var t = go.transform;
        return Push(go, time, X(to), () => X(t.position.x), v => { var p = t.position; p.x = v.x; t.position = p; });
    }

    /// Turns the local Euler angles the short way round to the given ones.
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        var t = go.transform;
        var d = Push(go, time, to, () => t.localEulerAngles, v => t.localEulerAngles = v);
        d.angles = true;
        return d;
    }
    /// Turns by `degrees` about the local axis.
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time)
    {
        var t = go.transform;
        Quaternion start = t.localRotation;
        return Push(go, time, X(degrees), () => { start = t.localRotation; return X(0f); }, v => t.localRotation = start * Quaternion.AngleAxis(v.x, axis));
    }

    /// The alpha of the object's SpriteRenderers and UI graphics (images, texts).
    public static LTDescr alpha(GameObject go, float to, float time)
    {
        var sprites = go.GetComponents<SpriteRenderer>();
        var graphics = go.GetComponents<Graphic>();
        return Push(go, time, X(to), () =>
        {
            if (sprites.Length > 0) return X(sprites[0].color.a);
            return X(graphics.Length > 0 ? graphics[0].color.a : 1f);
        }, v =>
        {
            foreach (var s in sprites) if (s != null) { var c = s.color; c.a = v.x; s.color = c; }
            foreach (var g in graphics) if (g != null) { var c = g.color; c.a = v.x; g.color = c; }
        });
    }
    /// The alpha of the rect's UI graphic, else of its CanvasGroup.
    public static LTDescr alpha(RectTransform rt, float to, float time)
    {
        var graphic = rt.GetComponent<Graphic>();
        if (graphic == null && rt.GetComponent<CanvasGroup>() is CanvasGroup cg) return alphaCanvas(cg, to, time);
        return Push(rt.gameObject, (UnityEngine.Object)graphic ?? rt, time, X(to), () => X(graphic == null ? 1f : graphic.color.a), v =>
        {
            if (graphic == null) return;
            var c = graphic.color; c.a = v.x; graphic.color = c;
        });
    }
    public static LTDescr alphaCanvas(CanvasGroup cg, float to, float time)
    {
        return Push(cg.gameObject, cg, time, X(to), () => X(cg.alpha), v => cg.alpha = v.x);
    }
    /// The colour of the rect's UI graphic.
    public static LTDescr color(RectTransform rt, Color to, float time)
    {
        var graphic = rt.GetComponent<Graphic>();
        return Push(rt.gameObject, (UnityEngine.Object)graphic ?? rt, time, to, () => graphic == null ? (Vector4)Color.white : (Vector4)graphic.color, v =>
        {
            if (graphic != null) graphic.color = v;
        });
    }
    /// A plain number from `from` to `to`, given to setOnUpdate; bound to no object.
    public static LTDescr value(float from, float to, float time)
    {
        var d = Push(null, null, time, X(to), () => X(from), v => { });
        d.from = X(from);
        d.fromSet = true;
        return d;
    }

    public static void cancel(GameObject go)
    {
        foreach (var t in tweens.Where(t => go is object && ReferenceEquals(t.target, go)).ToList()) { t.done = true; tweens.Remove(t); }
    }
    public static void cancel(RectTransform rt) { if (rt is object) cancel(rt.gameObject); }
    public static void cancel(int id)
    {
        foreach (var t in tweens.Where(t => t.id == id).ToList()) { t.done = true; tweens.Remove(t); }
    }
    public static void cancelAll()
    {
        foreach (var t in tweens) t.done = true;
        tweens.Clear();
    }
    public static bool isTweening(GameObject go) { return go is object && tweens.Any(t => !t.done && ReferenceEquals(t.target, go)); }
}

public static class LeanTweenExtensions
{
    public static LTDescr LeanAlpha(this CanvasGroup canvas, float to, float time) { return LeanTween.alphaCanvas(canvas, to, time); }
}
