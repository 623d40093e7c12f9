using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The scenes: each class Player.Scenes.&lt;Name&gt;Scene with a static Build() that creates what the Unity scene held.
	/// </summary>
	public static class SceneList
	{
		static readonly Dictionary<string, MethodInfo> builds = typeof( SceneList ).Assembly.GetTypes()
			.Where( t => t.Namespace == "Player.Scenes" && t.Name.EndsWith( "Scene" ) && t.GetMethod( "Build", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes ) != null )
			.ToDictionary( t => t.Name.Substring( 0, t.Name.Length - "Scene".Length ), t => t.GetMethod( "Build", Type.EmptyTypes ), StringComparer.OrdinalIgnoreCase );

		public static string[] names = builds.Keys.OrderBy( n => n ).ToArray();

		/// <summary>
		/// A fresh world (Host.Reset), then the scene's objects.
		/// </summary>
		public static void Load( string name )
		{
			MethodInfo build;
			if( !builds.TryGetValue( name, out build ) )
				throw new ArgumentException( "unknown scene " + name + "; scenes: " + string.Join( ", ", names ) );
			Host.Reset();
			build.Invoke( null, BindingFlags.DoNotWrapExceptions, null, null, null );
		}
	}
}
