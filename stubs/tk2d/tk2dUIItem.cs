// Stand-in for tk2d's UI item (a touchable button); SimulateTap stands for tk2d's touch manager.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnReleaseUIItem;
    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;

    tk2dUITouch touch;

    // The touch on this item (its last tap).
    public tk2dUITouch Touch
    {
        get { return touch; }
    }

    // Drops every OnClick handler, also those added by other objects.
    public void DeleteOnClickEvents()
    {
        OnClick = null;
    }

    // Host-facing: a tap on the item's centre. Raises OnDownUIItem, OnReleaseUIItem, OnClick, OnClickUIItem in
    // that order; does nothing when the object is inactive in the hierarchy or the item is disabled.
    public void SimulateTap()
    {
        if (!gameObject.activeInHierarchy || !enabled)
            return;
        Camera cam = Camera.main;
        Vector3 screen = cam != null
            ? cam.WorldToScreenPoint(transform.position)
            : transform.position + new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        touch = new tk2dUITouch(new Vector2(screen.x, screen.y));
        if (OnDownUIItem != null) OnDownUIItem(this);
        if (OnReleaseUIItem != null) OnReleaseUIItem(this);
        if (OnClick != null) OnClick();
        if (OnClickUIItem != null) OnClickUIItem(this);
    }
}
