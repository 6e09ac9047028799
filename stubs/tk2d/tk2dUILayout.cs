// Stand-in for tk2d's UI layout (demo only): a box given by its min and max corners.
using UnityEngine;

public class tk2dUILayout : MonoBehaviour
{
    [SerializeField] Vector3 min = new Vector3(-1f, -1f, 0f);
    [SerializeField] Vector3 max = new Vector3(1f, 1f, 0f);

    public Vector3 GetMinBounds()
    {
        return min;
    }

    public Vector3 GetMaxBounds()
    {
        return max;
    }

    public void SetBounds(Vector3 min, Vector3 max)
    {
        this.min = min;
        this.max = max;
    }
}
