// Stand-in for GoKit's AbstractTweenProperty: one animated value of a tween (the game subclasses it).
using System;

public abstract class AbstractTweenProperty
{
    protected bool _isRelative;
    protected Tween _ownerTween;
    // (elapsed, start, change, duration) -> value; the tween's ease.
    protected Func<float, float, float, float, float> _easeFunction;

    public AbstractTweenProperty(bool isRelative = false)
    {
        _isRelative = isRelative;
    }

    // Called once when the owning tween is made (its target and duration are already set).
    public virtual void init(Tween owner)
    {
        _ownerTween = owner;
    }

    // A property that answers false is left out of the tween.
    public virtual bool validateTarget(object target)
    {
        return true;
    }

    // Called when the tween starts (after its delay): read the start value here.
    public abstract void prepareForUse();

    // totalElapsedTime runs from 0 to the tween's duration (within one iteration).
    public abstract void tick(float totalElapsedTime);

    // Each tween gets its own copy of the config's properties, so one config can serve many tweens.
    public AbstractTweenProperty clone()
    {
        var copy = (AbstractTweenProperty)MemberwiseClone();
        copy._ownerTween = null;
        return copy;
    }

    internal void useEaseIfUnset(Func<float, float, float, float, float> ease)
    {
        if (_easeFunction == null)
            _easeFunction = ease;
    }

    // Eased fraction 0..1 (may overshoot for elastic curves) at this time of the owner's duration.
    internal float easedFraction(float elapsed)
    {
        return _easeFunction(elapsed, 0f, 1f, _ownerTween.duration);
    }
}
