// Stand-in for tk2d's text mesh: keeps its text, colours, scale and font; no glyphs are drawn.
using UnityEngine;

// Has a MeshRenderer (as in tk2d) whose bounds are the estimated size of the text.
[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour, IRendererBoundsSource
{
    // Estimated size of one character at scale 1, in world units (1 unit = 1 screen pixel).
    public const float CharWidth = 30f;
    public const float LineHeight = 50f;

    [SerializeField] string _text = "";
    [SerializeField] Color _color = Color.white;
    [SerializeField] Color _color2 = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] tk2dFontData _font;

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    // Second colour of a gradient.
    public Color color2
    {
        get { return _color2; }
        set { _color2 = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    public tk2dFontData font
    {
        get { return _font; }
        set { _font = value; }
    }

    // Pushes the changes into the mesh; the stand-in has no mesh, the text is already held.
    public void Commit()
    {
    }

    // Size from the longest line and the line count, times the scale; centred on the object.
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        if (str == null) str = "";
        string[] lines = str.Split('\n');
        int longest = 0;
        for (int i = 0; i < lines.Length; i++)
            if (lines[i].Length > longest) longest = lines[i].Length;
        float width = longest * CharWidth * Mathf.Abs(_scale.x);
        float height = (str.Length == 0 ? 0 : lines.Length) * LineHeight * Mathf.Abs(_scale.y);
        return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
    }

    // World bounds for the MeshRenderer: the text's estimated size at the object's position and scale.
    Bounds IRendererBoundsSource.GetRendererBounds()
    {
        Vector3 size = Vector3.Scale(GetEstimatedMeshBoundsForString(_text).size, transform.lossyScale);
        return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
    }
}
