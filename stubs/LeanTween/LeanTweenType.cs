// Stand-in for the LeanTween tweening library (LeanTweenType): the eases the game names, with their curves.
using System;

public enum LeanTweenType
{
    notUsed,
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeInQuart,
    easeOutQuart,
    easeInOutQuart,
    easeInOutQuint,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInExpo,
    easeOutExpo,
    easeInOutExpo,
    easeInCirc,
    easeOutCirc,
    easeInOutCirc,
    easeOutBounce,
    easeInBack,
    easeOutBack,
    easeInOutBack,
    easeInElastic,
    easeOutElastic,
    punch,
    spring
}

static class LeanTweenEase
{
    const float Back = 1.70158f;
    const float Pi = MathF.PI;

    /// <summary>Eased progress for t in 0..1: 0 at the start and 1 at the end, except punch, which ends back at 0.</summary>
    public static float Evaluate(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - MathF.Pow(1 - t, 3);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * MathF.Pow(1 - t, 3);
            case LeanTweenType.easeInQuart: return MathF.Pow(t, 4);
            case LeanTweenType.easeOutQuart: return 1 - MathF.Pow(1 - t, 4);
            case LeanTweenType.easeInOutQuart: return t < 0.5f ? 8 * MathF.Pow(t, 4) : 1 - 8 * MathF.Pow(1 - t, 4);
            case LeanTweenType.easeInOutQuint: return t < 0.5f ? 16 * MathF.Pow(t, 5) : 1 - 16 * MathF.Pow(1 - t, 5);
            case LeanTweenType.easeInSine: return 1 - MathF.Cos(t * Pi / 2);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * Pi / 2);
            case LeanTweenType.easeInOutSine: return (1 - MathF.Cos(t * Pi)) / 2;
            case LeanTweenType.easeInExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
            case LeanTweenType.easeOutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : 1 - MathF.Pow(2, 10 - 20 * t) / 2;
            case LeanTweenType.easeInCirc: return 1 - MathF.Sqrt(1 - t * t);
            case LeanTweenType.easeOutCirc: return MathF.Sqrt(1 - (1 - t) * (1 - t));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1 - MathF.Sqrt(1 - 4 * t * t)) / 2 : (1 + MathF.Sqrt(1 - 4 * (1 - t) * (1 - t))) / 2;
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            // Back: a cubic that dips below 0 (or rises above 1) by about a tenth before settling.
            case LeanTweenType.easeInBack: return t * t * ((Back + 1) * t - Back);
            case LeanTweenType.easeOutBack: return 1 - Evaluate(LeanTweenType.easeInBack, 1 - t);
            case LeanTweenType.easeInOutBack:
                return t < 0.5f ? Evaluate(LeanTweenType.easeInBack, 2 * t) / 2 : 1 - Evaluate(LeanTweenType.easeInBack, 2 - 2 * t) / 2;
            // Elastic: a sine of period 0.3 inside an exponential envelope.
            case LeanTweenType.easeInElastic: return 1 - Evaluate(LeanTweenType.easeOutElastic, 1 - t);
            case LeanTweenType.easeOutElastic:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return 1 + MathF.Pow(2, -10 * t) * MathF.Sin((t - 0.075f) * 2 * Pi / 0.3f);
            // Punch: out to the full amount fast, then a shrinking swing back to the start.
            case LeanTweenType.punch: return MathF.Sin(t * 3 * Pi) * (1 - t) * (1 - t) * 1.44f;
            // Spring: overshoots, then settles on 1 in shrinking swings.
            case LeanTweenType.spring: return 1 - MathF.Cos(t * 3.5f * Pi) * (1 - t) * (1 - t);
            default: return t;
        }
    }

    // Four falling arcs, each lower than the last: the ball drops, then bounces three times.
    static float BounceOut(float t)
    {
        if (t < 1 / 2.75f) return 7.5625f * t * t;
        if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
