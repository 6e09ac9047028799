// Stand-in for GoKit's TweenFlow: a timeline of tweens, each started at its own time; it completes when
// every one of them has. Tweens inserted here leave the ticker and are run by the flow.
using System.Collections.Generic;

/// <summary>
/// This stub takes no config, so a flow always plays once, with no delay, iterations or time scale;
/// GoKit's TweenFlow also accepts a collection config that sets these.
/// </summary>
public class TweenFlow : AbstractTween
{
    class Item
    {
        public float start;
        public AbstractTween tween;
        public bool started;
        public bool done;
    }

    readonly List<Item> _items = new List<Item>();

    public TweenFlow insert(float startTime, AbstractTween tween)
    {
        Go.removeTween(tween);
        _items.Add(new Item { start = startTime, tween = tween });
        return this;
    }

    internal override float totalDuration
    {
        get
        {
            float total = 0f;
            foreach (var item in _items)
                if (item.start + item.tween.totalDuration > total)
                    total = item.start + item.tween.totalDuration;
            return total;
        }
    }

    internal override void restart()
    {
        base.restart();
        foreach (var item in _items)
            item.started = item.done = false;
    }

    internal override void goTo(float time)
    {
        elapsed = time;
        bool allDone = true;
        for (int i = 0; i < _items.Count; i++)
        {
            var item = _items[i];
            if (item.done)
                continue;
            if (item.tween.state == TweenState.Destroyed)
            {
                item.done = true;
                continue;
            }
            if (time < item.start)
            {
                allDone = false;
                continue;
            }
            if (!item.started)
            {
                item.started = true;
                item.tween.restart();
            }
            item.tween.goTo(time - item.start);
            if (item.tween.state == TweenState.Running)
                allDone = false;
            else
                item.done = true;
            if (state != TweenState.Running)
                return;     // a handler destroyed or completed this flow
        }
        if (allDone)
            finish();
    }

    internal override void jumpToEnd()
    {
        elapsed = totalDuration;
        for (int i = 0; i < _items.Count; i++)
        {
            var item = _items[i];
            if (item.done || item.tween.state == TweenState.Destroyed)
                continue;
            if (!item.started)
            {
                item.started = true;
                item.tween.restart();
            }
            item.done = true;
            item.tween.complete();
        }
    }

    internal override void destroyChildren()
    {
        foreach (var item in _items)
            item.tween.destroy();
    }
}
