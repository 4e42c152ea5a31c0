// Stand-in for UnityEngine.UI's Button (Unity can't be had here): a click event and whether it can be clicked.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // A fresh event for each instance: Instantiate does not copy listeners to a clone.
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public bool interactable { get; set; } = true;

        // Host hook: a user's click. Invokes onClick only if the button is interactable, enabled and on an
        // active object; returns whether it did.
        public bool Click()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            // As Unity's event system, a listener's exception is logged and the game goes on.
            Engine.Guard(onClick.Invoke);
            return true;
        }
    }
}
