// Stand-in for GoKit's Go (the static entry point) and its hidden ticker: one persistent MonoBehaviour
// that advances every playing tween each frame by the scaled Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Go
{
    static readonly List<AbstractTween> _tweens = new List<AbstractTween>();
    static GoTicker _ticker;

    // target: a Transform for the built-in properties, or any object a custom property accepts.
    public static Tween to(object target, float duration, TweenConfig config)
    {
        var tween = new Tween(target, duration, config);
        tween.play();
        return tween;
    }

    // Stops every tween on that target where it is (no completion handler).
    public static void killAllTweensWithTarget(object target)
    {
        foreach (var tween in _tweens.ToArray())
            if (tween is Tween t && t.target == target)
                t.destroy();
    }

    internal static void addTween(AbstractTween tween)
    {
        EnsureTicker();
        if (!_tweens.Contains(tween))
            _tweens.Add(tween);
    }

    internal static void removeTween(AbstractTween tween)
    {
        _tweens.Remove(tween);
    }

    // A ticker that was destroyed (e.g. the whole world was reset) takes its tweens with it.
    static void EnsureTicker()
    {
        if (_ticker != null)
            return;
        _tweens.Clear();
        var go = new GameObject("GoKit ticker");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _ticker = go.AddComponent<GoTicker>();
    }

    internal static void tick(float deltaTime)
    {
        var tweens = _tweens.ToArray();
        foreach (var tween in tweens)
        {
            if (tween.state != TweenState.Running || !_tweens.Contains(tween))
                continue;
            try
            {
                tween.goTo(tween.elapsed + deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogError("GoKit: tween failed and was destroyed: " + e);
                tween.destroy();
            }
        }
        _tweens.RemoveAll(t => t.state == TweenState.Complete || t.state == TweenState.Destroyed);
    }
}

internal class GoTicker : MonoBehaviour
{
    void Update()
    {
        Go.tick(Time.deltaTime);
    }
}
