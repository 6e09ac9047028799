// Stand-in for tk2d's UI mask: a rectangle size; Build would rebuild the mask mesh, here there is none.
using UnityEngine;

public class tk2dUIMask : MonoBehaviour
{
    [SerializeField] Vector2 maskSize;

    public Vector2 MaskSize
    {
        get { return maskSize; }
        set { maskSize = value; }
    }

    public void Build()
    {
    }
}
