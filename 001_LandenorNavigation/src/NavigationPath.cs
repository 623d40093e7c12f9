/*
 * Scene object that names a node path and holds its move settings. GetPath scans every
 * NavigationPath found in the scene and returns the nodes of the first one whose name matches
 * case-insensitively, or logs and returns null.
 */
using UnityEngine;
using Landenor.Helpers;

namespace Landenor.Navigation
{
	public class NavigationPath : MonoBehaviour
	{
		public string			pathName	= "";
		public Vector3[]		nodes		= new Vector3[0];
		public float			speed		= 1f;
		public bool				gravity		= true;
		public bool				movetopath	= true;
		public iTween.EaseType	easeType	= iTween.EaseType.linear;

		public static Vector3[] GetPath(string requestedName)
		{
			foreach (NavigationPath path in FindObjectsOfType(typeof(NavigationPath)))
			{
				if (path.pathName.ToLower() == requestedName.ToLower())
				{
					return path.nodes;
				}
			}
			Debug.Log("No path with that name exists! Are you sure you wrote it correctly?");
			return null;
		}
	}
}
