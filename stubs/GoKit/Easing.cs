// Stand-in for GoKit's easing equations: Quadratic.EaseIn(t, b, c, d) and the curve behind each EaseType.
// Every curve takes (elapsed time, start value, change, duration).
using System;

public static class Quadratic
{
    public static float EaseIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t + b;
    }
}

internal static class GoEasing
{
    // A zero (or negative) duration jumps straight to the end value.
    internal static Func<float, float, float, float, float> For(EaseType type)
    {
        Func<float, float, float, float, float> f;
        switch (type)
        {
            case EaseType.QuadIn: f = Quadratic.EaseIn; break;
            case EaseType.QuadOut: f = QuadOut; break;
            case EaseType.CubicIn: f = CubicIn; break;
            case EaseType.CubicOut: f = CubicOut; break;
            case EaseType.ExpoIn: f = ExpoIn; break;
            case EaseType.ExpoOut: f = ExpoOut; break;
            case EaseType.ElasticOut: f = ElasticOut; break;
            default: f = Linear; break;
        }
        return (t, b, c, d) => d <= 0f ? b + c : f(t, b, c, d);
    }

    static float Linear(float t, float b, float c, float d)
    {
        return c * t / d + b;
    }

    static float QuadOut(float t, float b, float c, float d)
    {
        t /= d;
        return -c * t * (t - 2f) + b;
    }

    static float CubicIn(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t * t + b;
    }

    static float CubicOut(float t, float b, float c, float d)
    {
        t = t / d - 1f;
        return c * (t * t * t + 1f) + b;
    }

    static float ExpoIn(float t, float b, float c, float d)
    {
        if (t <= 0f) return b;
        return c * MathF.Pow(2f, 10f * (t / d - 1f)) + b;
    }

    static float ExpoOut(float t, float b, float c, float d)
    {
        if (t >= d) return b + c;
        return c * (1f - MathF.Pow(2f, -10f * t / d)) + b;
    }

    // Overshoots and settles: a sine wave (period 0.3 of the duration) whose size halves every tenth.
    static float ElasticOut(float t, float b, float c, float d)
    {
        if (t <= 0f) return b;
        t /= d;
        if (t >= 1f) return b + c;
        float p = d * 0.3f;
        float s = p / 4f;
        return c * MathF.Pow(2f, -10f * t) * MathF.Sin((t * d - s) * (2f * MathF.PI) / p) + c + b;
    }
}
