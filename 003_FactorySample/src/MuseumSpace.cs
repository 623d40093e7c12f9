/*
 * Holds two limit transforms and a fly-by animation for other scripts.
 */
using UnityEngine;

public class MuseumSpace : MonoBehaviour {
	public Transform    limitMin;
    public Transform    limitMax;
    public Animation    animationFlyBy;

}
