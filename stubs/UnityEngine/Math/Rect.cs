// Stand-in for UnityEngine's Rect (Unity can't be had here): only what the scripts call.
namespace UnityEngine
{
    /// <summary>A rectangle by its corner (x, y) and its width and height.</summary>
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }
}
