// Stand-in for tk2d's font data: an asset a text mesh points at; it holds nothing.
public class tk2dFontData : UnityEngine.Object
{
}
