/*
 * A scene-object singleton component that calls Dispatch on the shared UnityMainThreadDispatcher
 * in every Update, so dispatching happens on Unity's main thread once per frame.
 */
using UnityEngine;

namespace Landenor.Helpers
{
	public class UnityMainThreadDispatcherOnUpdate : MonoBehaviour
	{
		public static UnityMainThreadDispatcherOnUpdate Instance
		{
			get { return DesignPatterns.SingletonSceneGameObjectWithComponent<UnityMainThreadDispatcherOnUpdate>.Instance; }
		}

	    /// <summary>
	    /// Once this component is destroyed, its Update stops running and Dispatch is no longer
	    /// called each frame.
	    /// </summary>
	    public static void DestroyInstance()
	    {
	        DesignPatterns.SingletonSceneGameObjectWithComponent<UnityMainThreadDispatcherOnUpdate>.DestroyInstance();
	    }

		public void Update()
		{
            UnityMainThreadDispatcher.Instance.Dispatch();
		}
	}
}
