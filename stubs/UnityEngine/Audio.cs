// Stand-in for UnityEngine.AudioClip and AudioSource (Unity 4): the clip as an asset and the source's settings; no sound is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
