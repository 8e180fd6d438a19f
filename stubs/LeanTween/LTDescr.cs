// Stand-in for the LeanTween tweening library (LTDescr): one running tween and its chained settings.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class LTDescr
{
    public int id;
    /// <summary>Seconds still to wait before the tween starts; counts down as frames pass.</summary>
    public float delay;
    public float time;
    /// <summary>When set, eases the tween in place of the ease type.</summary>
    public AnimationCurve animationCurve;

    internal GameObject _gameObject;
    internal bool _hasObject;
    internal Action _init;
    internal Action<float> _apply;
    internal LeanTweenType _ease = LeanTweenType.linear;
    internal float _passed;
    internal bool _started;
    internal bool _done;
    internal int _loopCount = 1;
    internal int _passes;
    internal bool _pingPong;
    internal bool _backwards;
    internal bool _onCompleteOnRepeat;
    // The tweened value last set (float or Vector2), passed to the update callbacks.
    internal float _float;
    internal Vector2 _vector;
    // The start value setFrom gives, in place of the object's value when the tween starts.
    internal Vector3? _from;

    Action _onComplete;
    Action<object> _onCompleteObject;
    object _onCompleteParam;
    Action<float> _onUpdateFloat;
    Action<float, object> _onUpdateFloatObject;
    Action<Vector2> _onUpdateVector2;
    object _onUpdateParam;

    public LTDescr setEase(LeanTweenType ease) { _ease = ease; return this; }
    public LTDescr setEase(AnimationCurve curve) { animationCurve = curve; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setFrom(Vector3 from) { _from = from; return this; }

    // A parameterless delegate { } fits both forms; the plain Action one is taken, as the game's compiler did.
    [OverloadResolutionPriority(1)]
    public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }
    public LTDescr setOnComplete(Action<object> onComplete) { _onCompleteObject = onComplete; return this; }
    public LTDescr setOnCompleteParam(object param) { _onCompleteParam = param; return this; }
    /// <summary>Calls the complete callback at the end of every loop, not only the last.</summary>
    public LTDescr setOnCompleteOnRepeat(bool isOn) { _onCompleteOnRepeat = isOn; return this; }

    public LTDescr setOnUpdate(Action<float> onUpdate) { _onUpdateFloat = onUpdate; return this; }
    public LTDescr setOnUpdate(Action<float, object> onUpdate, object param = null) { _onUpdateFloatObject = onUpdate; _onUpdateParam = param; return this; }
    public LTDescr setOnUpdate(Action<Vector2> onUpdate) { _onUpdateVector2 = onUpdate; return this; }
    public LTDescr setOnUpdateParam(object param) { _onUpdateParam = param; return this; }

    /// <summary>Plays there and back: forever, or the given number of round trips.</summary>
    public LTDescr setLoopPingPong(int loops = -1) { _pingPong = true; _loopCount = loops < 0 ? -1 : loops * 2; return this; }
    /// <summary>Plays the given number of times in all (-1: forever), each time from the start unless ping-pong.</summary>
    public LTDescr setLoopCount(int loops) { _loopCount = loops; return this; }
    public LTDescr setRepeat(int repeat) { _loopCount = repeat; return this; }

    public void cancel() { LeanTween.cancel(id); }

    // One frame: applies the eased value for progress t (0..1 of this pass) and calls the update callbacks.
    internal void step(float t)
    {
        if (_backwards)
            t = 1 - t;
        float eased = animationCurve != null ? animationCurve.Evaluate(t) : LeanTweenEase.Evaluate(_ease, t);
        _float = eased;
        _apply?.Invoke(eased);
        _onUpdateFloat?.Invoke(_float);
        _onUpdateFloatObject?.Invoke(_float, _onUpdateParam);
        _onUpdateVector2?.Invoke(_vector);
    }

    internal void complete()
    {
        _onComplete?.Invoke();
        _onCompleteObject?.Invoke(_onCompleteParam);
    }
}
