// Stand-in for the engine's Rect and Bounds (UnityEngine): plain rectangles and axis-aligned boxes.
namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        /// <summary>
        /// Prints each number in its plain form, unlike Unity's Rect, which formats them with two
        /// decimals.
        /// </summary>
        public override string ToString() { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
    }

    public struct Bounds
    {
        Vector3 c, ext;

        public Bounds(Vector3 center, Vector3 size) { c = center; ext = size * 0.5f; }

        public Vector3 center { get { return c; } set { c = value; } }
        public Vector3 size { get { return ext * 2f; } set { ext = value * 0.5f; } }
        public Vector3 min { get { return c - ext; } }
        public Vector3 max { get { return c + ext; } }
        public override string ToString() { return "Center: " + c + ", Extents: " + ext; }
    }
}
