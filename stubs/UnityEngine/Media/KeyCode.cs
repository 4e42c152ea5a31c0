// Stand-in for UnityEngine's KeyCode (Unity can't be had here): only the keys the scripts name.
namespace UnityEngine
{
    public enum KeyCode
    {
        A,
        D,
        F,
        G,
        H,
        I,
        S,
        T,
        W,
        Space,
        Escape,
        LeftShift,
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow,
        Keypad0,
        Keypad2,
        Keypad4,
        Keypad5,
        Keypad6,
        Keypad8,
        KeypadEnter
    }
}
