using UnityEngine;

/// <summary>
/// NGUI UITweener as the base of the extended tweens (TweenPositionExt).
/// </summary>
public abstract class UITweenerExt : UITweener
{
}
