// Stand-in for TextMeshPro's TMP_InputField (TextMeshPro can't be had here): the text the user typed, set by the host.
namespace TMPro
{
    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
