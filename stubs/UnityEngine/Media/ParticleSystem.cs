// Stand-in for UnityEngine's ParticleSystem (Unity can't be had here): no particles, so Play does nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }
}
