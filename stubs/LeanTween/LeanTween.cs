// Stand-in for the LeanTween tweening library (LeanTween): tweens kept in a list and run each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class LeanTween
{
    static readonly List<LTDescr> _tweens = new List<LTDescr>();
    static LeanTweenRunner _runner;
    static int _lastId;

    // A new tween on the object (none for a bare delayed call); apply gets the eased progress each frame.
    static LTDescr add(GameObject gameObject, float time, Action<float> apply, Action init = null)
    {
        if (_runner == null)
        {
            // No runner: first use, or the engine was reset and its objects with it.
            _tweens.Clear();
            var host = new GameObject("~LeanTween");
            Object.DontDestroyOnLoad(host);
            _runner = host.AddComponent<LeanTweenRunner>();
        }
        var d = new LTDescr { id = ++_lastId, time = time, _gameObject = gameObject, _hasObject = !ReferenceEquals(gameObject, null), _apply = apply, _init = init };
        _tweens.Add(d);
        return d;
    }

    /// <summary>Advances every tween by one frame (Time.deltaTime).</summary>
    internal static void update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in _tweens.ToArray())
        {
            if (d._done)
                continue;
            if (d._hasObject && d._gameObject == null)
            {
                remove(d);
                continue;
            }
            if (d.delay > 0)
            {
                d.delay -= dt;
                if (d.delay > 0)
                    continue;
            }
            if (!d._started)
            {
                d._started = true;
                d._init?.Invoke();
            }
            d._passed += dt;
            float t = d.time > 0 ? Mathf.Clamp01(d._passed / d.time) : 1f;
            d.step(t);
            if (t < 1f || d._done)
                continue;
            d._passes++;
            if (d._loopCount < 0 || d._passes < d._loopCount)
            {
                d._passed = 0;
                if (d._pingPong)
                    d._backwards = !d._backwards;
                if (d._onCompleteOnRepeat)
                    d.complete();
            }
            else
            {
                remove(d);
                d.complete();
            }
        }
    }

    static void remove(LTDescr d)
    {
        d._done = true;
        _tweens.Remove(d);
    }

    // Transform tweens: from is read when the tween starts (after its delay).

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        // The start is always the object's position when the tween starts: setFrom is ignored
        // here, as in every tween but scale, while LeanTween starts any tween from the setFrom
        // value.
        return add(gameObject, time, r => tr.position = Vector3.LerpUnclamped(from, to, r), () => from = tr.position);
    }

    // Along a curve: each run of four points is one cubic Bezier segment (start, two control points, end).
    public static LTDescr move(GameObject gameObject, Vector3[] path, float time)
    {
        Transform tr = gameObject.transform;
        int segments = path.Length / 4;
        return add(gameObject, time, r =>
        {
            float f = Mathf.Clamp01(r) * segments;
            int i = Mathf.Min((int)f, segments - 1) * 4;
            float t = f - i / 4, u = 1f - t;
            tr.position = u * u * u * path[i] + 3f * u * u * t * path[i + 1] + 3f * u * t * t * path[i + 2] + t * t * t * path[i + 3];
        });
    }

    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        Vector3 from = default;
        return add(rectTransform.gameObject, time, r => rectTransform.anchoredPosition3D = Vector3.LerpUnclamped(from, to, r), () => from = rectTransform.anchoredPosition3D);
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time) { return moveAxis(gameObject, 0, to, time, false); }
    public static LTDescr moveY(GameObject gameObject, float to, float time) { return moveAxis(gameObject, 1, to, time, false); }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return add(gameObject, time, r => tr.localPosition = Vector3.LerpUnclamped(from, to, r), () => from = tr.localPosition);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return moveAxis(gameObject, 0, to, time, true); }
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return moveAxis(gameObject, 1, to, time, true); }
    public static LTDescr moveLocalZ(GameObject gameObject, float to, float time) { return moveAxis(gameObject, 2, to, time, true); }

    static LTDescr moveAxis(GameObject gameObject, int axis, float to, float time, bool local)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return add(gameObject, time, r =>
        {
            Vector3 p = local ? tr.localPosition : tr.position;
            p[axis] = from[axis] + (to - from[axis]) * r;
            if (local) tr.localPosition = p; else tr.position = p;
        }, () => from = local ? tr.localPosition : tr.position);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        LTDescr d = null;
        d = add(gameObject, time, r => tr.localScale = Vector3.LerpUnclamped(from, to, r), () => from = d._from ?? tr.localScale);
        return d;
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return scale(rectTransform.gameObject, to, time);
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time) { return scaleAxis(gameObject, 0, to, time); }
    public static LTDescr scaleY(GameObject gameObject, float to, float time) { return scaleAxis(gameObject, 1, to, time); }
    public static LTDescr scaleZ(GameObject gameObject, float to, float time) { return scaleAxis(gameObject, 2, to, time); }

    static LTDescr scaleAxis(GameObject gameObject, int axis, float to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return add(gameObject, time, r =>
        {
            Vector3 s = tr.localScale;
            s[axis] = from[axis] + (to - from[axis]) * r;
            tr.localScale = s;
        }, () => from = tr.localScale);
    }

    // Rotations go from the start's Euler angles to the given ones, angle by angle.

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return add(gameObject, time, r => tr.eulerAngles = Vector3.LerpUnclamped(from, to, r), () => from = tr.eulerAngles);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return add(gameObject, time, r => tr.localEulerAngles = Vector3.LerpUnclamped(from, to, r), () => from = tr.localEulerAngles);
    }

    public static LTDescr rotateX(GameObject gameObject, float to, float time) { return rotateAxis(gameObject, 0, to, time); }
    public static LTDescr rotateY(GameObject gameObject, float to, float time) { return rotateAxis(gameObject, 1, to, time); }
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return rotateAxis(gameObject, 2, to, time); }

    static LTDescr rotateAxis(GameObject gameObject, int axis, float to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return add(gameObject, time, r =>
        {
            Vector3 e = from;
            e[axis] = from[axis] + (to - from[axis]) * r;
            tr.eulerAngles = e;
        }, () => from = tr.eulerAngles);
    }

    /// <summary>Turns the object by the given degrees about a world axis through its own position.</summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        Quaternion from = default;
        return LeanTween.add(gameObject, time, r => tr.rotation = Quaternion.AngleAxis(add * r, axis) * from, () => from = tr.rotation);
    }

    /// <summary>Turns the object by the given degrees about an axis of its own.</summary>
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        Quaternion from = default;
        return LeanTween.add(gameObject, time, r => tr.localRotation = from * Quaternion.AngleAxis(add * r, axis), () => from = tr.localRotation);
    }

    /// <summary>Fades the object's sprite, UI graphic, canvas group and renderer material, whichever it has.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        float from = 1f;
        return add(gameObject, time, r => setAlpha(gameObject, from + (to - from) * r), () => from = getAlpha(gameObject));
    }

    static float getAlpha(GameObject go)
    {
        var sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null) return sprite.color.a;
        var graphic = go.GetComponent<Graphic>();
        if (graphic != null) return graphic.color.a;
        var group = go.GetComponent<CanvasGroup>();
        if (group != null) return group.alpha;
        var renderer = go.GetComponent<Renderer>();
        return renderer != null ? renderer.material.color.a : 1f;
    }

    static void setAlpha(GameObject go, float a)
    {
        var sprite = go.GetComponent<SpriteRenderer>();
        var graphic = go.GetComponent<Graphic>();
        var group = go.GetComponent<CanvasGroup>();
        var renderer = go.GetComponent<Renderer>();
        if (sprite != null) { Color c = sprite.color; c.a = a; sprite.color = c; }
        else if (renderer != null) { Color c = renderer.material.color; c.a = a; renderer.material.color = c; }
        if (graphic != null) { Color c = graphic.color; c.a = a; graphic.color = c; }
        if (group != null) group.alpha = a;
    }

    // Value tweens set nothing themselves: their update callbacks get the value.

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = null;
        d = add(gameObject, time, r => d._float = from + (to - from) * r);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, Vector2 from, Vector2 to, float time)
    {
        LTDescr d = null;
        d = add(gameObject, time, r => d._vector = Vector2.LerpUnclamped(from, to, r));
        return d;
    }

    /// <summary>Calls back after the delay, unless the object is cancelled or destroyed first.</summary>
    [OverloadResolutionPriority(1)]
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
    {
        return add(gameObject, delayTime, null).setOnComplete(callback);
    }

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action<object> callback)
    {
        return add(gameObject, delayTime, null).setOnComplete(callback);
    }

    /// <summary>A delayed call tied to no object: only cancel by id or cancelAll stops it.</summary>
    public static LTDescr delayedCall_NoObject(float delayTime, Action callback)
    {
        return add(null, delayTime, null).setOnComplete(callback);
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in _tweens.ToArray())
            if (ReferenceEquals(d._gameObject, gameObject))
                remove(d);
    }

    public static void cancel(GameObject gameObject, int id)
    {
        // The object is ignored in this stub and the id alone picks the tween, while LeanTween
        // also checks that the tween belongs to that object.
        cancel(id);
    }

    public static void cancel(int id)
    {
        LTDescr d = description(id);
        if (d != null)
            remove(d);
    }

    public static void cancelAll(bool callComplete)
    {
        foreach (LTDescr d in _tweens.ToArray())
        {
            remove(d);
            if (callComplete)
                d.complete();
        }
    }

    public static bool isTweening(GameObject gameObject)
    {
        return _tweens.Exists(d => ReferenceEquals(d._gameObject, gameObject));
    }

    /// <summary>The running tween with this id, or null when it has ended or was cancelled.</summary>
    public static LTDescr description(int id)
    {
        return _tweens.Find(d => d.id == id);
    }
}

/// <summary>The hidden object whose Update runs the tweens.</summary>
class LeanTweenRunner : MonoBehaviour
{
    void Update()
    {
        LeanTween.update();
    }
}
