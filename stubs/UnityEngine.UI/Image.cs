// Stand-in for UnityEngine.UI's Image (Unity can't be had here): nothing is drawn, only its color (and enabled) is kept.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
