using UnityEngine;
using Landenor.Navigation;

public class Zoom : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
/// <summary>
/// OnMouseDown needs a collider on this object.
/// </summary>
void OnMouseDown()
	{
		NavigationManager.Instance.ForcedTarget = this.transform;
	}
}
