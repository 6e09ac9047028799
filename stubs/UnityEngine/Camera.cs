// Stand-in for the engine's Camera (UnityEngine): orthographic screen/world mapping for the 1080x1920 screen; draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 960f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.LiveObjects())
                {
                    if (!g.activeInHierarchy || g.tag != "MainCamera") continue;
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float UnitsPerPixel { get { return orthographicSize / (Screen.height / 2f); } }

        /// <summary>
        /// Always maps orthographically and ignores the camera's rotation, even with orthographic
        /// false; Unity projects with perspective then.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(cam.x + (p.x - Screen.width / 2f) * k, cam.y + (p.y - Screen.height / 2f) * k, cam.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((p.x - cam.x) / k + Screen.width / 2f, (p.y - cam.y) / k + Screen.height / 2f, p.z - cam.z);
        }
    }
}
