using System;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace DispatcherSample
{
	public class SideArranger: MonoBehaviour
	{
		public Main.RedOrGreen redOrGreenColor = Main.RedOrGreen.red;

		#region Unity Callbacks
		public void Awake()
		{
			// This arranger receives only cubes whose dispatch key equals the redOrGreenColor set
			// in the inspector.
			Main.Instance.gameObjectsColorDispatcher.AddDispatchHandler(redOrGreenColor, MainGameObjectsColorDispatcherOnDispatch);
		}
		#endregion
		
		#region Dispatcher Callbacks
		/**
		We use the Dispatcher[Main.RedOrGreen] with GameObject target merely to change the GameObject transform's parent
		*/
		protected void MainGameObjectsColorDispatcherOnDispatch(GameObject gameObject)
		{
			// Reparent first so the random unit-sphere position below is relative to this
			// arranger.
			gameObject.transform.parent = transform;
			// Finally, let's order the cube!
			gameObject.transform.localPosition = UnityEngine.Random.onUnitSphere;
		}
		#endregion
	}
}
