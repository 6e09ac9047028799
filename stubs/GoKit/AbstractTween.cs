// Stand-in for GoKit's AbstractTween: what Tween, TweenFlow and TweenChain share (state, play, complete,
// destroy, the completion handler). Time is kept as "seconds since this tween began", delay included.
using System;

public abstract class AbstractTween
{
    Action<AbstractTween> _onComplete;

    public TweenState state { get; private set; } = TweenState.Paused;

    internal float elapsed;

    // float.PositiveInfinity when it repeats forever.
    internal abstract float totalDuration { get; }

    // Brings everything to `time` seconds since the start; reaching the end calls finish().
    internal abstract void goTo(float time);

    // Brings everything to its end state without calling finish() (used by complete()).
    internal abstract void jumpToEnd();

    // Back to the beginning, running, start values to be read again (a flow or chain starting it).
    internal virtual void restart()
    {
        elapsed = 0f;
        state = TweenState.Running;
    }

    internal virtual void destroyChildren()
    {
    }

    public void setOnCompleteHandler(Action<AbstractTween> onComplete)
    {
        _onComplete = onComplete;
    }

    // Starts (or resumes) it on the ticker. A completed tween plays again from the beginning.
    public void play()
    {
        if (state == TweenState.Destroyed)
            return;
        if (state == TweenState.Complete)
            restart();
        state = TweenState.Running;
        Go.addTween(this);
    }

    // Jumps to the end and fires the completion handler.
    public void complete()
    {
        if (state == TweenState.Complete || state == TweenState.Destroyed)
            return;
        jumpToEnd();
        finish();
    }

    // Stops where it is; no completion handler.
    public void destroy()
    {
        if (state == TweenState.Destroyed)
            return;
        state = TweenState.Destroyed;
        Go.removeTween(this);
        destroyChildren();
    }

    internal void finish()
    {
        state = TweenState.Complete;
        Go.removeTween(this);
        if (_onComplete != null)
            _onComplete(this);
    }
}
