// Stand-in for UnityEngine.UI's InputField (Unity can't be had here): the text the user typed, set by the host.
namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
