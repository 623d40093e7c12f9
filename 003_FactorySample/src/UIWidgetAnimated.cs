/*
 * Plays one clip forward to show a widget and backward to hide it, and a second clip to show a
 * one-shot tip. Animation events in the clips call OnShowHideBegin, OnShowHideEnd and
 * OnShowTipEnd, which deactivate the object or raise onShowHideAnimationEnd. Visibility follows
 * the object's enabled state.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class UIWidgetAnimated : MonoBehaviour
{
	public delegate void OnShowHideAnimationEnd(bool show);
	public event OnShowHideAnimationEnd onShowHideAnimationEnd;

	public AnimationClip showHideAnimationClip;
	public AnimationClip showTipAnimationClip;

	protected bool _visible;
	public bool visible
	{
		get { return _visible; }
	}

	public void Awake()
	{
		// When no clips are assigned, both roles fall back to the Animation's default clip.
		if (showHideAnimationClip == null && animation != null)
		{
			showHideAnimationClip = animation.clip;
		}

		if (showTipAnimationClip == null && animation != null)
		{
			showTipAnimationClip = animation.clip;
		}
	}

	public void OnEnable()
	{
		_visible = true;
	}

	public void OnDisable()
	{
		_visible = false;
	}

	public void Show(bool show)
	{
		if (_visible == show)
		{
			return;
		}
		_visible = show;

		if (show)
		{
			gameObject.active = true;
		}

		if (showHideAnimationClip != null)
		{
			AnimationState animationState = animation[showHideAnimationClip.name];
			animationState.speed = show ? 1 : -1;
			// If the clip is already running, only its direction flips, so a hide started partway
			// through a show reverses from the current frame.
			if (!animation.IsPlaying(animationState.name))
			{
				animationState.time = show? 0 : animationState.length;
				animation.Play(animationState.name);
			}
		}
		else if (!show)
		{
			gameObject.active = false;
		}
	}

	// OnShowHideXXX() called by editor AnimationClip events

	public void OnShowHideBegin()
	{
		AnimationState animationState = animation[showHideAnimationClip.name];
		// The event on the clip's first frame matters only during reverse play, where reaching it
		// means the hide has finished.
		if (animationState.speed > 0)
		{
			return;
		}

		gameObject.active = false;

		if (onShowHideAnimationEnd != null)
		{
			onShowHideAnimationEnd(false);
		}
	}

	public void OnShowHideEnd()
	{
		AnimationState animationState = animation[showHideAnimationClip.name];
		if (animationState.speed < 0)
		{
			return;
		}

		if (onShowHideAnimationEnd != null)
		{
			onShowHideAnimationEnd(true);
		}
	}

	public void ShowTip()
	{
		AnimationState animationState = showTipAnimationClip != null ? animation[showTipAnimationClip.name] : null;
		// When the widget is already visible, the tip clip is only rewound. Activating the object
		// below runs OnEnable, which marks it visible for later calls.
		if (_visible)
		{
			if (animationState != null)
			{
				animationState.time = 0;
			}
			return;
		}

		gameObject.active = true;

		if (showTipAnimationClip != null)
		{
			animationState.time = 0;
			animationState.speed = 1;
			animation.Play(animationState.name);
		}
	}

	// OnShowTipEnd() called by editor AnimationClip events

	public void OnShowTipEnd()
	{
		gameObject.SetActiveRecursively(false);
	}

	public void BindUIButtonMessage(GameObject target, string methodName)
	{
		UIButtonMessage uiButtonMessage = GetComponent<UIButtonMessage>();
		if (uiButtonMessage != null)
		{
			uiButtonMessage.target = target;
			uiButtonMessage.functionName = methodName;
		}
	}
}
