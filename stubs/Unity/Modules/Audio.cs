// Part of the Unity engine stand-in: AudioSource. There is no sound: playing is a call that does nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public void Play() { }
        public void PlayDelayed(float delay) { }
        public void Stop() { }

        // nothing ever sounds
        public bool isPlaying => false;
    }
}
