// Stand-in for GoKit's built-in transform tween properties: position, localPosition, scale, rotation,
// localRotation (both as euler angles), a position path and shake.
using System;
using UnityEngine;

internal enum TransformValue
{
    Position,
    LocalPosition,
    Scale,
    Eulers,
    LocalEulers
}

internal static class TransformValues
{
    internal static Vector3 Get(Transform t, TransformValue which)
    {
        switch (which)
        {
            case TransformValue.Position: return t.position;
            case TransformValue.LocalPosition: return t.localPosition;
            case TransformValue.Scale: return t.localScale;
            case TransformValue.Eulers: return t.eulerAngles;
            default: return t.localEulerAngles;
        }
    }

    internal static void Set(Transform t, TransformValue which, Vector3 v)
    {
        switch (which)
        {
            case TransformValue.Position: t.position = v; break;
            case TransformValue.LocalPosition: t.localPosition = v; break;
            case TransformValue.Scale: t.localScale = v; break;
            case TransformValue.Eulers: t.eulerAngles = v; break;
            default: t.localEulerAngles = v; break;
        }
    }
}

// Moves one Vector3 of the transform from its value at start to endValue (or by endValue when relative).
internal class TransformVectorTweenProperty : AbstractTweenProperty
{
    readonly TransformValue _which;
    readonly Vector3 _endValue;
    Transform _target;
    Vector3 _start;
    Vector3 _change;

    internal TransformVectorTweenProperty(TransformValue which, Vector3 endValue, bool isRelative) : base(isRelative)
    {
        _which = which;
        _endValue = endValue;
    }

    public override bool validateTarget(object target)
    {
        return target is Transform;
    }

    public override void prepareForUse()
    {
        _target = (Transform)_ownerTween.target;
        _start = TransformValues.Get(_target, _which);
        if (_isRelative)
        {
            _change = _endValue;
            return;
        }
        // An absolute angle is reached the short way: the start angle (read back as 0..360) is
        // moved by whole turns to within half a turn of the end angle.
        if (_which == TransformValue.Eulers || _which == TransformValue.LocalEulers)
            _start = new Vector3(Near(_start.x, _endValue.x), Near(_start.y, _endValue.y), Near(_start.z, _endValue.z));
        _change = _endValue - _start;
    }

    public override void tick(float totalElapsedTime)
    {
        TransformValues.Set(_target, _which, _start + _change * easedFraction(totalElapsedTime));
    }

    static float Near(float angle, float target)
    {
        while (angle - target > 180f) angle -= 360f;
        while (target - angle > 180f) angle += 360f;
        return angle;
    }
}

// Moves the world position along a GoSpline (offset from the start position when relative).
internal class PositionPathTweenProperty : AbstractTweenProperty
{
    readonly GoSpline _path;
    Transform _target;
    Vector3 _offset;

    internal PositionPathTweenProperty(GoSpline path, bool isRelative) : base(isRelative)
    {
        _path = path;
    }

    public override bool validateTarget(object target)
    {
        return target is Transform;
    }

    public override void prepareForUse()
    {
        _target = (Transform)_ownerTween.target;
        _offset = _isRelative ? _target.position : Vector3.zero;
    }

    public override void tick(float totalElapsedTime)
    {
        _target.position = _offset + _path.getPointOnPath(easedFraction(totalElapsedTime));
    }
}

// Jitters the position or euler angles around their start value by up to the magnitude, shrinking to
// nothing over the tween, then puts the start value back. A new offset every frameMod ticks (0 or 1:
// every tick). The jitter is a fixed pseudo-random sequence, so runs repeat and the game's Random is
// left alone.
internal class ShakeTweenProperty : AbstractTweenProperty
{
    readonly Vector3 _magnitude;
    readonly TransformValue _which;
    readonly int _frameMod;
    Transform _target;
    Vector3 _start;
    int _ticks;

    internal ShakeTweenProperty(Vector3 magnitude, ShakeType shakeType, int frameMod, bool useLocalProperties)
    {
        _magnitude = magnitude;
        _frameMod = frameMod;
        if (shakeType == ShakeType.Eulers)
            _which = useLocalProperties ? TransformValue.LocalEulers : TransformValue.Eulers;
        else
            _which = useLocalProperties ? TransformValue.LocalPosition : TransformValue.Position;
    }

    public override bool validateTarget(object target)
    {
        return target is Transform;
    }

    public override void prepareForUse()
    {
        _target = (Transform)_ownerTween.target;
        _start = TransformValues.Get(_target, _which);
        _ticks = 0;
    }

    public override void tick(float totalElapsedTime)
    {
        if (totalElapsedTime >= _ownerTween.duration)
        {
            TransformValues.Set(_target, _which, _start);
            return;
        }
        _ticks++;
        if (_frameMod > 1 && _ticks % _frameMod != 0)
            return;
        float left = 1f - easedFraction(totalElapsedTime);
        var offset = new Vector3(Noise(_ticks, 1) * _magnitude.x, Noise(_ticks, 2) * _magnitude.y, Noise(_ticks, 3) * _magnitude.z);
        TransformValues.Set(_target, _which, _start + offset * left);
    }

    // -1..1
    static float Noise(int n, int axis)
    {
        double x = Math.Sin(n * 12.9898 + axis * 78.233) * 43758.5453;
        return (float)((x - Math.Floor(x)) * 2.0 - 1.0);
    }
}
