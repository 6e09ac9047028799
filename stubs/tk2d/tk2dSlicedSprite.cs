// Stand-in for tk2d's sliced sprite: a sprite stretched to given dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
    [SerializeField] Vector2 _dimensions = new Vector2(tk2dSpriteCollectionData.SpriteSize, tk2dSpriteCollectionData.SpriteSize);

    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }

    public override Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(_dimensions.x * Mathf.Abs(scale.x), _dimensions.y * Mathf.Abs(scale.y), 0f));
    }
}
