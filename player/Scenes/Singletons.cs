/*
 * Recreates the Singletons sample: a Main, then objects carrying MyManager1, MyManager2 and
 * MyManager3, created in that order.
 */
using SingletonsSample;
using UnityEngine;

namespace Player.Scenes
{
	public static class SingletonsScene
	{
		public static void Build()
		{
			new GameObject( "Main" ).AddComponent<SingletonsSample.Main>();
			new GameObject( "MyManager1" ).AddComponent<MyManager1>();
			new GameObject( "MyManager2" ).AddComponent<MyManager2>();
			new GameObject( "MyManager3" ).AddComponent<MyManager3>();
		}
	}
}
