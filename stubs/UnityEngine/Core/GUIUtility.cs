// Stand-in for UnityEngine.GUIUtility (Unity can't be had here): the clipboard is a plain string.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
