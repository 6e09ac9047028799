// Stand-in for tk2d's camera (demo only): the scene's tk2d camera and the screen's extents in world units.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera instance;

    public static tk2dCamera Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<tk2dCamera>();
            return instance;
        }
    }

    // The screen rectangle around this camera, 1 world unit = 1 pixel.
    public Rect ScreenExtents
    {
        get
        {
            Vector3 p = transform.position;
            return new Rect(p.x - Screen.width / 2f, p.y - Screen.height / 2f, Screen.width, Screen.height);
        }
    }
}
