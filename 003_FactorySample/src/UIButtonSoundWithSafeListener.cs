/*
 * Plays audioClip at the set volume and pitch through HelpersNGUITools.PlaySound when the chosen
 * trigger event happens. OnHover and OnPress each map their flag to two triggers, over or out and
 * press or release.
 */
using UnityEngine;


public class UIButtonSoundWithSafeListener : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
    }

    public AudioClip audioClip;
    public Trigger trigger = Trigger.OnClick;
    public float volume = 1.0f;
    public float pitch = 1.0f;



	void OnHover (bool isOver)
	{
		// isOver true matches OnMouseOver and false matches OnMouseOut; any other trigger plays
		// nothing here.
		if (this.enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)) ) HelpersNGUITools.PlaySound(audioClip, volume, pitch);
	}

	void OnPress (bool isPressed)
	{
		// isPressed true matches OnPress and false matches OnRelease.
		if (this.enabled && 
            ((isPressed && trigger == Trigger.OnPress) || 
            (!isPressed && trigger == Trigger.OnRelease)) )
		{
			HelpersNGUITools.PlaySound(audioClip, volume, pitch);
		}
	}

	void OnClick ()
	{
		if (this.enabled && trigger == Trigger.OnClick) HelpersNGUITools.PlaySound(audioClip, volume, pitch);
	}
}
