// Stand-in for tk2d's sprite definition: one entry of the sprite collection, a named blank image.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    public Vector2 size;

    public tk2dSpriteDefinition(string name, Vector2 size)
    {
        this.name = name;
        this.size = size;
    }
}
