// Stand-in for UnityEngine's Color32 (Unity can't be had here): only what the scripts call.
namespace UnityEngine
{
    /// <summary>A colour as four bytes; converts to Color (each byte / 255).</summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }
}
