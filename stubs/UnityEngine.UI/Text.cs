// Stand-in for UnityEngine.UI's Text (Unity can't be had here): nothing is drawn, only the text is kept.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
