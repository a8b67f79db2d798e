// Stands in for the LeanTween tweening asset. A plain stand-in written for this project from its callers:
// only the members the game's scripts call, driven by a hidden "~LeanTween" object's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutQuad, easeInOutQuad, easeOutElastic }

public class LTDescr
{
    internal enum Kind { Value, Scale, MoveLocal, MoveLocalX, MoveLocalY, RotateLocal, Alpha }

    internal Kind kind;
    internal GameObject target;
    internal CanvasGroup group;
    internal Vector3 from, to;
    internal float time, delay, passed;
    internal bool started;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> onUpdate;
    internal Action onComplete, onStart;

    public LTDescr setOnUpdate(Action<float> a) { onUpdate = a; return this; }
    public LTDescr setOnComplete(Action a) { onComplete = a; return this; }
    public LTDescr setOnStart(Action a) { onStart = a; return this; }
    public LTDescr setDelay(float d) { delay = d; return this; }
    public LTDescr setEase(LeanTweenType e) { ease = e; return this; }
    public LTDescr setEaseOutQuad() => setEase(LeanTweenType.easeOutQuad);
    public LTDescr setEaseInOutQuad() => setEase(LeanTweenType.easeInOutQuad);
    public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);

    internal bool TargetGone => target == null || (kind == Kind.Alpha && group == null);

    // Reads the current value of the tweened property (the from-value, taken when the tween starts).
    internal void ReadFrom()
    {
        Transform t = target.transform;
        switch (kind)
        {
            case Kind.Scale: from = t.localScale; break;
            case Kind.MoveLocal: from = t.localPosition; break;
            case Kind.MoveLocalX: from = new Vector3(t.localPosition.x, 0, 0); break;
            case Kind.MoveLocalY: from = new Vector3(t.localPosition.y, 0, 0); break;
            case Kind.RotateLocal: from = t.localEulerAngles; break;
            case Kind.Alpha: from = new Vector3(group.alpha, 0, 0); break;
        }
    }

    // Writes the property for eased ratio k (0..1, may overshoot) and returns the onUpdate argument.
    internal float Apply(float k)
    {
        float x = from.x + (to.x - from.x) * k;
        if (kind == Kind.Value) return x;
        Vector3 v = new Vector3(x, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k);
        Transform t = target.transform;
        switch (kind)
        {
            case Kind.Scale: t.localScale = v; break;
            case Kind.MoveLocal: t.localPosition = v; break;
            case Kind.MoveLocalX: { Vector3 p = t.localPosition; p.x = x; t.localPosition = p; break; }
            case Kind.MoveLocalY: { Vector3 p = t.localPosition; p.y = x; t.localPosition = p; break; }
            case Kind.RotateLocal: t.localRotation = Quaternion.Euler(v.x, v.y, v.z); break;
            case Kind.Alpha: group.alpha = x; break;
        }
        return k;
    }

    internal float Eased(float r)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return LeanTween.easeOutQuad(0, 1, r);
            case LeanTweenType.easeInOutQuad: return LeanTween.easeInOutQuad(0, 1, r);
            case LeanTweenType.easeOutElastic: return LeanTween.easeOutElastic(0, 1, r);
            // linear in this class is start + (end - start) * val with no clamp, while the asset's
            // linear uses Mathf.Lerp, which clamps val to 0..1. Update only passes passed/time
            // below 1 here, so both give the same results.
            default: return LeanTween.linear(0, 1, r);
        }
    }
}

public class LeanTween : MonoBehaviour
{
    private static LeanTween instance;
    private readonly List<LTDescr> tweens = new List<LTDescr>();

    private static LeanTween Driver()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<LeanTween>();
        }
        return instance;
    }

    private static LTDescr Add(LTDescr.Kind kind, GameObject go, Vector3 to, float time)
    {
        LTDescr d = new LTDescr { kind = kind, target = go, to = to, time = time };
        Driver().tweens.Add(d);
        return d;
    }

    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Value, go, new Vector3(to, 0, 0), time);
        d.from = new Vector3(from, 0, 0);
        return d;
    }
    public static LTDescr scale(GameObject go, Vector3 to, float time) => Add(LTDescr.Kind.Scale, go, to, time);
    public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(LTDescr.Kind.MoveLocal, go, to, time);
    public static LTDescr moveLocalX(GameObject go, float to, float time) => Add(LTDescr.Kind.MoveLocalX, go, new Vector3(to, 0, 0), time);
    public static LTDescr moveLocalY(GameObject go, float to, float time) => Add(LTDescr.Kind.MoveLocalY, go, new Vector3(to, 0, 0), time);
    public static LTDescr rotateLocal(GameObject go, Vector3 toEuler, float time) => Add(LTDescr.Kind.RotateLocal, go, toEuler, time);
    public static LTDescr alphaCanvas(CanvasGroup group, float to, float time)
    {
        LTDescr d = Add(LTDescr.Kind.Alpha, group.gameObject, new Vector3(to, 0, 0), time);
        d.group = group;
        return d;
    }

    // Removes the object's tweens without completing them.
    public static void cancel(GameObject go)
    {
        if (instance == null) return;
        instance.tweens.RemoveAll(d => ReferenceEquals(d.target, go));
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue; // cancelled by an earlier callback
            if (d.TargetGone) { tweens.Remove(d); continue; }
            float step = dt;
            if (!d.started)
            {
                d.delay -= step;
                if (d.delay > 0) continue;
                step = -d.delay;
                d.started = true;
                d.ReadFrom();
                d.onStart?.Invoke();
                if (!tweens.Contains(d) || d.TargetGone) { tweens.Remove(d); continue; }
            }
            d.passed += step;
            if (d.time <= 0 || d.passed >= d.time)
            {
                float end = d.Apply(1f);
                d.onUpdate?.Invoke(end);
                d.onComplete?.Invoke();
                tweens.Remove(d);
            }
            else
            {
                float v = d.Apply(d.Eased(d.passed / d.time));
                d.onUpdate?.Invoke(v);
            }
        }
    }

    // Penner easing equations: start + change * f(t), t in 0..1.
    public static float linear(float start, float end, float val) => start + (end - start) * val;
    public static float easeInQuad(float start, float end, float val) => start + (end - start) * val * val;
    public static float easeOutQuad(float start, float end, float val) => start - (end - start) * val * (val - 2f);
    public static float easeInOutQuad(float start, float end, float val)
    {
        float c = end - start, t = val * 2f;
        if (t < 1f) return start + c * 0.5f * t * t;
        t -= 1f;
        return start - c * 0.5f * (t * (t - 2f) - 1f);
    }
    public static float easeOutQuart(float start, float end, float val)
    {
        float t = val - 1f;
        return start - (end - start) * (t * t * t * t - 1f);
    }
    public static float easeInSine(float start, float end, float val)
    {
        float c = end - start;
        return start + c - c * (float)Math.Cos(val * Math.PI / 2.0);
    }
    public static float easeOutElastic(float start, float end, float val)
    {
        float c = end - start;
        if (val <= 0f) return start;
        if (val >= 1f) return end;
        const double period = 0.3;
        double s = period / 4.0;
        return start + c + (float)(c * Math.Pow(2.0, -10.0 * val) * Math.Sin((val - s) * (2.0 * Math.PI) / period));
    }
}
