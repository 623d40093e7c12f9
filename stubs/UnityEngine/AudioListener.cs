// Stand-in for UnityEngine.AudioListener (Unity 4): the listener component and the global volume; no sound is played.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
