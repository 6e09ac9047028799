// Stand-in for tk2d's camera anchor: the camera it anchors to is the main camera.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    public Camera AnchorCamera
    {
        get { return Camera.main; }
    }
}
