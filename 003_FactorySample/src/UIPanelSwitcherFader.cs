/*
 * Fades the fader object in while a switch starts, fades it back out when the switch ends, and
 * then deactivates it. SwitchBegin and SwitchEnd must be called in that order. durations needs two
 * entries, the fade-in time and then the fade-out time. A zero or negative time applies the
 * fade-in color at once, or deactivates the object at once for the fade-out.
 */
using UnityEngine;
using System;
using NGUI;

public class UIPanelSwitcherFader : Switcher
{
	public GameObject faderGameObject;
	public float[] durations = new float[] {0.1f, 0.1f};

	public Color colorFadeIn = new Color(0f, 0f, 0f, 1f);
	public Color colorFadeOut = new Color(0f, 0f, 0f, 0f);

	public override void SwitchBegin(Action onSwitch, float maxDuration)
	{
		base.SwitchBegin(onSwitch, maxDuration);

		gameObject.SetActiveRecursively(true);

		if (durations[0] > 0)
		{
			TweenColor tweenColor = TweenColor.Begin(faderGameObject, durations[0], colorFadeIn);
			tweenColor.method = UITweener.Method.EaseInOut;
			tweenColor.color = colorFadeOut;
			// Clearing the receiver stops a callback set by an earlier fade-out from deactivating
			// the fader during this fade-in.
			tweenColor.eventReceiver = null;
			tweenColor.callWhenFinished = string.Empty;
			tweenColor.enabled = true;
		}
		else
		{
			UIWidget widget = GetComponentInChildren<UIWidget>();
			widget.color = colorFadeIn;
		}
	}

	public override void SwitchEnd()
	{
		base.SwitchEnd();

		if (durations[1] > 0)
		{
			TweenColor tweenColor = TweenColor.Begin(faderGameObject, durations[1], colorFadeOut);
			tweenColor.method = UITweener.Method.EaseInOut;
			tweenColor.color = colorFadeIn;
			tweenColor.eventReceiver = gameObject;
			tweenColor.callWhenFinished = "TweenColorCallWhenFinished";
			tweenColor.enabled = true;
		}
		else
		{
			TweenColorCallWhenFinished();
		}
	}

	protected void TweenColorCallWhenFinished() {
		gameObject.SetActiveRecursively(false);
	}
}
