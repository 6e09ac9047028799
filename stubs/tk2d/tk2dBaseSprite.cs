// Stand-in for tk2d's base sprite: a sprite id into the one shared collection, a colour and a mesh scale.
using UnityEngine;

// Has a MeshRenderer (as in tk2d) whose bounds are the sprite's size.
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour, IRendererBoundsSource
{
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;

    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            if (!tk2dSpriteCollectionData.Shared.IsValidSpriteId(value))
            {
                Debug.LogWarning("tk2d: no sprite with id " + value);
                return;
            }
            _spriteId = value;
        }
    }

    // The definition shown now; its name is the sprite name.
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return tk2dSpriteCollectionData.Shared.spriteDefinitions[_spriteId]; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public int GetSpriteIdByName(string name)
    {
        return tk2dSpriteCollectionData.Shared.GetSpriteIdByName(name);
    }

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }

    public bool SetSprite(string spriteName)
    {
        int id = GetSpriteIdByName(spriteName);
        if (id < 0)
        {
            Debug.LogWarning("tk2d: no sprite named '" + spriteName + "'");
            return false;
        }
        _spriteId = id;
        return true;
    }

    // Local bounds of the blank image, centred on the object.
    public virtual Bounds GetBounds()
    {
        Vector2 size = CurrentSprite.size;
        return new Bounds(Vector3.zero, new Vector3(size.x * Mathf.Abs(_scale.x), size.y * Mathf.Abs(_scale.y), 0f));
    }

    // World bounds for the MeshRenderer: GetBounds at the object's position and scale.
    Bounds IRendererBoundsSource.GetRendererBounds()
    {
        Vector3 size = Vector3.Scale(GetBounds().size, transform.lossyScale);
        return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
    }
}
