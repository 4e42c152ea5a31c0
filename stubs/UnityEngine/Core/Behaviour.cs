// Stand-in for UnityEngine.Behaviour (Unity can't be had here): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
