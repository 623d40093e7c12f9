/*
 * Plays one-shot clips on the AudioSource of a cached AudioListener, adding that source when it is
 * missing. The cache is static and shared by every call. It is rescanned when the cached listener
 * is destroyed, disabled or in an inactive hierarchy, and the scan keeps the first enabled
 * listener found.
 */
using UnityEngine;

/// <summary>
/// NGUITools.PlaySound played through an enabled and active AudioListener only, looked up again when the last one is gone or off.
/// </summary>
public static class HelpersNGUITools
{
    static AudioListener mListener;

    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        // Volumes of 0.01 or less play nothing and return null.
        if (clip == null || volume <= 0.01f)
        {
            return null;
        }
        if (mListener == null || !mListener.enabled || !mListener.gameObject.activeInHierarchy)
        {
            mListener = null;
            foreach (AudioListener listener in (AudioListener[])Object.FindObjectsOfType(typeof(AudioListener)))
            {
                if (listener.enabled)
                {
                    mListener = listener;
                    break;
                }
            }
        }
        if (mListener == null)
        {
            return null;
        }
        AudioSource source = mListener.GetComponent<AudioSource>();
        if (source == null)
        {
            source = mListener.gameObject.AddComponent<AudioSource>();
        }
        source.pitch = pitch;
        source.PlayOneShot(clip, volume);
        return source;
    }
}
