// Stand-in for the engine's Renderer, Material, Collider and BoxCollider (UnityEngine): state only, nothing is drawn.
namespace UnityEngine
{
    // Stand-in plumbing: a component next to a Renderer (e.g. a tk2d text mesh) that knows the drawn size.
    internal interface IRendererBoundsSource
    {
        Bounds GetRendererBounds();
    }

    public class Renderer : Component
    {
        [SerializeField] bool isEnabled = true;
        [SerializeField] Material sharedMat;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        [System.NonSerialized] Material instanceMat;

        // Like the engine: the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (instanceMat == null)
                {
                    instanceMat = new Material();
                    if (sharedMat != null) { instanceMat.mainTexture = sharedMat.mainTexture; instanceMat.color = sharedMat.color; }
                    sharedMat = instanceMat;
                }
                return instanceMat;
            }
            set { sharedMat = instanceMat = value; }
        }

        // From a sibling that knows its drawn size, else an empty box at the object's position.
        public Bounds bounds
        {
            get
            {
                foreach (Component c in gameObject.components)
                {
                    IRendererBoundsSource src = c as IRendererBoundsSource;
                    if (src != null && !c.destroyed) return src.GetRendererBounds();
                }
                return new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component
    {
        [SerializeField] bool isEnabled = true;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // World box: centre and size through the transform (rotation ignored).
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(size, transform.lossyScale);
                s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
                return new Bounds(transform.TransformPoint(center), s);
            }
        }
    }
}
