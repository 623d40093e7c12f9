/*
 * Moves a transform's local position linearly between two points. Begin gets the component through
 * UITweenerExt.Begin, takes the current local position as the start and sets the target.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Position (extended)")]
public class TweenPositionExt : UITweenerExt
{
    public Vector3 from;
    public Vector3 to;

    Transform mTrans;

    /// <summary>
    /// Looks up the transform once and reuses it on later calls.
    /// </summary>
    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

    public Vector3 position { get { return cachedTransform.localPosition; } set { cachedTransform.localPosition = value; } }

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor)
	{
		// A factor of 0 gives from and 1 gives to; 0.25 gives three quarters of from plus one
		// quarter of to.
		cachedTransform.localPosition = from * (1f - factor) + to * factor;
	}
	
	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	
	static public TweenPositionExt Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPositionExt comp = UITweenerExt.Begin<TweenPositionExt>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return comp;
	}
}
