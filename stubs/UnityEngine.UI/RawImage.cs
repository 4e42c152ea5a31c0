// Stand-in for UnityEngine.UI's RawImage (Unity can't be had here): nothing is drawn, only its uvRect is kept.
namespace UnityEngine.UI
{
    public class RawImage : MonoBehaviour
    {
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
