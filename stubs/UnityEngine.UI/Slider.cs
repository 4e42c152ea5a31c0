// Stand-in for UnityEngine.UI's Slider (Unity can't be had here): a value that tells its listeners when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float currentValue;

        // A fresh event for each instance: Instantiate does not copy listeners to a clone.
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        // Setting a different value invokes onValueChanged with it.
        public float value
        {
            get
            {
                return currentValue;
            }
            set
            {
                if (currentValue == value)
                {
                    return;
                }
                currentValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
