// Stand-in for UnityEngine's AudioSource (Unity can't be had here): no sound, only the state the scripts set and read.
namespace UnityEngine
{
    // There are no clips, so a sound plays from Play until Stop. Like Unity, a disabled source or one on an
    // inactive object does not start.
    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool mute;
        public float spatialBlend;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (enabled && gameObject.activeInHierarchy)
            {
                isPlaying = true;
            }
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
