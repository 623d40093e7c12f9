using System;
using UnityEngine;

namespace FactorySample
{
	public class Vehicle: MonoBehaviour
	{
		public Color color = Color.white;

		protected GameObject icon = null;
		
		#region Unity Callbacks
		/// <summary>
		/// Each enable makes a new icon and OnDisable destroys it, so enable/disable cycles leave
		/// at most one icon.
		/// </summary>
		public void OnEnable()
		{
			// Creates the icon on demand
			icon = IconsFactory.Instance.factory.CreateInstance(this);
			
			// Affects the icon parent's and position
			icon.transform.parent = transform;
			// Set in world space after parenting, so the icon sits 0.2 world units above the
			// vehicle.
			icon.transform.position = transform.position + new Vector3(0, 0.2f, 0); // Appears just above the vehicle
			icon.transform.localRotation = UnityEngine.Random.rotation;
		}
		
		public void OnDisable()
		{
			// Destroys icon
			Destroy(icon);
		}
		#endregion
	}
}
