// Stand-in for tk2d's UI touch: where a touch is, in screen pixels.
using UnityEngine;

public struct tk2dUITouch
{
    public Vector2 position;

    public tk2dUITouch(Vector2 position)
    {
        this.position = position;
    }
}
