// Stand-in for GoKit's Tween: animates one target's properties over a duration, after a delay, once,
// a number of times or forever (each iteration restarts from the start values).
using System;
using System.Collections.Generic;

public class Tween : AbstractTween
{
    readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();
    readonly float _delay;
    readonly int _iterations;
    bool _prepared;

    public object target { get; private set; }
    public float duration { get; private set; }

    // Made paused: Go.to plays it, or a TweenChain / TweenFlow runs it.
    public Tween(object target, float duration, TweenConfig config, Action<AbstractTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        _delay = config.delay;
        _iterations = config.iterations;
        var ease = GoEasing.For(config.easeType);
        foreach (var p in config.properties)
        {
            var prop = p.clone();
            if (!prop.validateTarget(target))
                continue;
            prop.useEaseIfUnset(ease);
            prop.init(this);
            _properties.Add(prop);
        }
        setOnCompleteHandler(onComplete ?? config.onCompleteHandler);
    }

    internal override float totalDuration
    {
        get { return _iterations < 0 ? float.PositiveInfinity : _delay + duration * _iterations; }
    }

    internal override void restart()
    {
        base.restart();
        _prepared = false;
    }

    internal override void goTo(float time)
    {
        // A destroyed target (an engine object) ends the tween quietly.
        if (TargetGone())
        {
            destroy();
            return;
        }
        elapsed = Math.Min(time, totalDuration);
        if (elapsed < _delay)
            return;
        Prepare();
        float run = elapsed - _delay;
        if (_iterations < 0 || run < duration * _iterations)
        {
            Tick(duration > 0f ? run % duration : 0f);
            return;
        }
        Tick(duration);
        finish();
    }

    internal override void jumpToEnd()
    {
        if (TargetGone())
            return;
        if (_iterations >= 0)
            elapsed = totalDuration;
        Prepare();
        Tick(duration);
    }

    void Prepare()
    {
        if (_prepared)
            return;
        _prepared = true;
        foreach (var p in _properties)
            p.prepareForUse();
    }

    void Tick(float time)
    {
        foreach (var p in _properties)
            p.tick(time);
    }

    bool TargetGone()
    {
        var obj = target as UnityEngine.Object;
        return !ReferenceEquals(obj, null) && obj == null;
    }
}
