using UnityEngine;

namespace Landenor.Helpers
{
	/// <summary>
	/// Told by the helpers managers when they awake.
	/// </summary>
	public class Awakener
	{
		public static Awakener Instance { get { return DesignPatterns.Singleton<Awakener>.Instance; } }

		private Awakener() { }

		public void Awake( MonoBehaviour behaviour )
		{
			Trace.Log( string.Format( "Helpers.Awakener.Awake() {0} awake.", behaviour.GetType().Name ) );
		}
	}
}
