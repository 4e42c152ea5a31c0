// Stand-in for TextMeshPro's TextMeshProUGUI (TextMeshPro can't be had here): nothing is drawn, only text and fontSize are kept.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";

        public float fontSize { get; set; } = 36f;
    }
}
