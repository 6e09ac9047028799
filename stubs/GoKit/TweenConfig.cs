// Stand-in for GoKit's TweenConfig: the chainable description of a tween (properties, ease, delay,
// iterations, completion handler). One config may be handed to several tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TweenConfig
{
    internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
    internal float delay;
    internal int iterations = 1;            // -1: forever
    internal EaseType easeType = EaseType.Linear;
    internal Action<AbstractTween> onCompleteHandler;

    public TweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new TransformVectorTweenProperty(TransformValue.Position, endValue, isRelative));
    }

    public TweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new TransformVectorTweenProperty(TransformValue.LocalPosition, endValue, isRelative));
    }

    public TweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new TransformVectorTweenProperty(TransformValue.Scale, endValue, isRelative));
    }

    public TweenConfig scale(float endValue, bool isRelative = false)
    {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    // Euler angles, each one interpolated on its own, so 360 turns a full circle.
    public TweenConfig rotation(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new TransformVectorTweenProperty(TransformValue.Eulers, endValue, isRelative));
    }

    public TweenConfig localRotation(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new TransformVectorTweenProperty(TransformValue.LocalEulers, endValue, isRelative));
    }

    // Only LookAtType.None exists here: the transform is not turned along the path.
    public TweenConfig positionPath(GoSpline path, bool isRelative = false, LookAtType lookAtType = LookAtType.None, Transform lookTarget = null)
    {
        // lookAtType and lookTarget are dropped here, whereas GoKit passes them on to the path
        // property so it can turn the transform.
        return addTweenProperty(new PositionPathTweenProperty(path, isRelative));
    }

    public TweenConfig shake(Vector3 shakeMagnitude, ShakeType shakeType = ShakeType.Position, int frameMod = 1, bool useLocalProperties = false)
    {
        return addTweenProperty(new ShakeTweenProperty(shakeMagnitude, shakeType, frameMod, useLocalProperties));
    }

    public TweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
    {
        properties.Add(tweenProp);
        return this;
    }

    public TweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public TweenConfig setEaseType(EaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public TweenConfig setIterations(int iterations)
    {
        this.iterations = iterations;
        return this;
    }

    public TweenConfig onComplete(Action<AbstractTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }
}
