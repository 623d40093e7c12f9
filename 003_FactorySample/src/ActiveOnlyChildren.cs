/*
 * Mirrors this component's enable state onto the active flag of each direct child.
 */
using UnityEngine;

public class ActiveOnlyChildren : MonoBehaviour
{
	public virtual void OnEnable()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.active = true;
		}
	}
	
	public virtual void OnDisable()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.active = false;
		}
	}
}
