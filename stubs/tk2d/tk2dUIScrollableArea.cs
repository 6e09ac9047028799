// Stand-in for tk2d's scrollable area: Value (0..1) moves the content container along the scroll axis
// (up for YAxis, left for XAxis) by up to ContentLength - VisibleAreaLength, and raises OnScroll.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    public Axes scrollAxes = Axes.YAxis;
    public GameObject contentContainer;

    [SerializeField] float contentLength;
    [SerializeField] float visibleAreaLength;
    float percent;

    bool haveOrigin;
    Vector3 origin;

    public event Action<tk2dUIScrollableArea> OnScroll;

    public float ContentLength
    {
        get { return contentLength; }
        set { ChangeLengths(value, visibleAreaLength); }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set { ChangeLengths(contentLength, value); }
    }

    public float Value
    {
        get { return percent; }
        set
        {
            SetScrollPercentWithoutEvent(value);
            if (OnScroll != null) OnScroll(this);
        }
    }

    public void SetScrollPercentWithoutEvent(float p)
    {
        percent = Mathf.Clamp01(p);
        UpdateContentPosition();
    }

    float Range
    {
        get { return Mathf.Max(0f, contentLength - visibleAreaLength); }
    }

    // A new length keeps the content where it is (clamped to the new range); no event.
    void ChangeLengths(float newContent, float newVisible)
    {
        float offset = percent * Range;
        contentLength = newContent;
        visibleAreaLength = newVisible;
        percent = Range > 0f ? Mathf.Clamp01(offset / Range) : 0f;
        UpdateContentPosition();
    }

    void UpdateContentPosition()
    {
        if (contentContainer == null)
            return;
        Transform t = contentContainer.transform;
        if (!haveOrigin)
        {
            haveOrigin = true;
            origin = t.localPosition;
        }
        Vector3 p = t.localPosition;
        if (scrollAxes == Axes.XAxis)
            p.x = origin.x - percent * Range;
        else
            p.y = origin.y + percent * Range;
        t.localPosition = p;
    }
}
