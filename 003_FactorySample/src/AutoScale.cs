/*
 * On Start, scales the transform uniformly by the smaller screen-to-design ratio, keeping z.
 */
using UnityEngine;


/**
 * AutoScale
 * 
 * Component to scale gui widget.
 * 
 */

public class AutoScale : MonoBehaviour {
	public Vector2 designScreenResolution;

	public void Start() {
		float scale = Mathf.Min(Screen.width / designScreenResolution.x, Screen.height / designScreenResolution.y);
		transform.localScale = new Vector3(scale, scale, transform.localScale.z);
	}
}
