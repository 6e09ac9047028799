// Stand-in for GoKit's TweenChain: runs its tweens one after another. The same tween may be appended
// more than once; it restarts (reading its start values again) each time its turn comes.
using System.Collections.Generic;

public class TweenChain : AbstractTween
{
    readonly List<AbstractTween> _items = new List<AbstractTween>();
    int _index;
    float _indexStart;      // chain time at which the current item began
    bool _started;

    public TweenChain append(AbstractTween tween)
    {
        Go.removeTween(tween);
        _items.Add(tween);
        return this;
    }

    internal override float totalDuration
    {
        get
        {
            float total = 0f;
            foreach (var t in _items)
                total += t.totalDuration;
            return total;
        }
    }

    internal override void restart()
    {
        base.restart();
        _index = 0;
        _indexStart = 0f;
        _started = false;
    }

    internal override void goTo(float time)
    {
        elapsed = time;
        while (_index < _items.Count)
        {
            var t = _items[_index];
            if (!_started)
            {
                if (t.state == TweenState.Destroyed)
                {
                    _index++;
                    continue;
                }
                _started = true;
                t.restart();
            }
            t.goTo(time - _indexStart);
            if (state != TweenState.Running)
                return;     // a handler destroyed or completed this chain
            if (t.state == TweenState.Running)
                return;
            _indexStart += t.totalDuration;
            _index++;
            _started = false;
        }
        finish();
    }

    internal override void jumpToEnd()
    {
        elapsed = totalDuration;
        while (_index < _items.Count)
        {
            var t = _items[_index];
            if (t.state != TweenState.Destroyed)
            {
                if (!_started)
                    t.restart();
                t.complete();
            }
            _index++;
            _started = false;
        }
    }

    internal override void destroyChildren()
    {
        foreach (var t in _items)
            t.destroy();
    }
}
