/*
 * Offers overridable enable and disable hooks that do nothing here.
 */
using UnityEngine;

public class ActiveRecursively : MonoBehaviour
{
	public virtual void OnEnable()
	{
	}
	
	public virtual void OnDisable()
	{
	}
}
