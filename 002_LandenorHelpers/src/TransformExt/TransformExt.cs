namespace Landenor.Helpers.TransformExt
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Extentions methods for <see cref="Transform"/>.
	/// </summary>
	public static class TransformExt
	{
		/// <summary>
		/// Stack.ToArray returns the last pushed first, so the root comes first and this transform
		/// last, e.g. { Root, Arm, Hand } for Hand.
		/// </summary>
		public static Transform[] Hierarchy( this Transform transform )
		{
			Stack<Transform> transformHierarchy = new Stack<Transform>();
			transformHierarchy.Push( transform );
			while( transformHierarchy.Peek().parent != null )
			{
				transformHierarchy.Push( transformHierarchy.Peek().parent );
			}
			return transformHierarchy.ToArray();
		}

		public static string ToStringHierarchy( this Transform transform )
		{
			return string.Join( "/", Hierarchy( transform ).Select<Transform, string>( t => t.name ).ToArray() ); ;
		}

		public static Transform FindRecursive( this Transform transform, string name )
		{
			// Direct children are checked before descending, so a match one level down wins over a
			// deeper one found earlier in order.
			foreach( Transform child1 in transform )
			{
				if( child1.name == name )
					return child1;
			}

			foreach( Transform child2 in transform )
			{
				Transform found = child2.FindRecursive( name );
				if( found != null )
					return found;
			}

			return null;
		}

		/// <summary>
		/// Converts a transform component properties to its matrix representation.
		/// </summary>
		/// <param name="transform">Some transform.</param>
		/// <returns>The corresponding 4x4 matrix.</returns>
		public static Matrix4x4 ToLocalMatrix4x4( this Transform transform )
		{
			return Matrix4x4.TRS( transform.localPosition, transform.localRotation, transform.localScale );
		}

		/// <summary>
		/// Converts a transform component properties to its matrix representation (using lossyScale for the transform scale).
		/// </summary>
		/// <param name="transform">Some transform.</param>
		/// <returns>The corresponding 4x4 matrix.</returns>
		public static Matrix4x4 ToWorldMatrix4x4( this Transform transform )
		{
			// lossyScale cannot represent skew from non-uniform scale under rotation, so the
			// matrix may differ from localToWorldMatrix.
			return Matrix4x4.TRS( transform.position, transform.rotation, transform.lossyScale );
		}

		/// <summary>
		/// Converts a matrix to the corresponding transform component properties.
		/// </summary>
		/// <param name="transform">Some transform.</param>
		/// <param name="m">The matrix to translate to transform property.</param>
		public static void FromMatrix4x4( this Transform transform, Matrix4x4 m )
		{
			// Applied to local properties, so the matrix should be in the parent's space, as
			// ToLocalMatrix4x4 produces.
			transform.localPosition = Math.GetPositionFromOrthogonalMatrix( m );
			transform.localRotation = Math.GetQuaternionFromOrthogonalMatrix( m );
			transform.localScale = Math.GetScaleFromOrthogonalMatrix( m );
		}

		/// <summary>
		/// Get object "from" 's transform matrix according to the given object "to".
		/// </summary>
		/// <returns>The matrix from's transform in the to's space.</returns>
		/// <param name="from">The source object.</param>
		/// <param name="to">The target object.</param>
		public static Matrix4x4 GetMatrix4x4ToTransform( this Transform transform, Transform to )
		{
			return GetMatrix4x4( transform, to );
		}

		/// <summary>
		/// Get object "from" 's transform matrix according to the given object "to".
		/// </summary>
		/// <returns>The matrix from's transform in the to's space.</returns>
		/// <param name="from">The source object.</param>
		/// <param name="to">The target object.</param>
		public static Matrix4x4 GetMatrix4x4( Transform from, Transform to )
		{
			// Maps points from from's local space into to's local space.
			return to.worldToLocalMatrix * from.localToWorldMatrix;
		}

		/// <summary>
		/// Finds a <see cref="GameObject"/> in the hierarchy or create it if not found.
		/// </summary>
		/// <returns>The found or created <see cref="GameObject"/>.</returns>
		/// <param name="name">The search name, each hierarchical level is separated by /.</param>
		/// <param name="createIfNotFound">If set to <c>true</c> create the level if not found.</param>
		/// <param name="objectPositionIfCreated">Object position.</param>
		public static GameObject GetGameObjectAtPath( string name, bool createIfNotFound, Vector3 objectPositionIfCreated )
		{
			GameObject go = GameObject.Find( name );
			if( go != null || !createIfNotFound )
			{
				return go;
			}

			// Each level is found or created under the previous one, e.g. "A/B/C" reuses or
			// creates A at the root, then B under A, then C under B.
			string[] levels = name.Split( "/"[0] );
			int i = 0;
			foreach( string level in levels )
			{
				if( i >= levels.Length )
				{
					break;
				}

				go = CreateChild( ( go == null ? null : go.transform ), levels[ i ] );
				i++;

				if( go == null )
				{
					Debug.LogError( "Error while creating the hierarchy for object " + name );
					break;
				}
			}

			// Only reached when the path was created; a found object keeps its position.
			go.transform.position = objectPositionIfCreated;

			return go;
		}

		/// <summary>
		/// Gets object at a certain object path and create it if not found.
		/// </summary>
		/// <returns>The object at path.</returns>
		/// <param name="name">The hierarchy name.</param>
		public static GameObject GetGameObjectAtPath( string name, bool createIfNotFound )
		{
			return GetGameObjectAtPath( name, createIfNotFound, Vector3.zero );
		}

		public static GameObject GetGameObjectAtPath( string name )
		{
			return GetGameObjectAtPath( name, true, Vector3.zero );
		}

		/// <summary>
		/// Creates the child if it does not already exist, if it already exist return it.
		/// </summary>
		/// <returns>The child.</returns>
		/// <param name="parent">Parent.</param>
		/// <param name="name">Child name.</param>
		public static GameObject CreateChild( Transform parent, string name )
		{
			Transform childTransform = null;
			GameObject childTransformGameObject = null;
			if( parent == null )
			{
				// The leading "/" restricts GameObject.Find to root objects.
				childTransformGameObject = GameObject.Find( "/" + name );
				if( childTransformGameObject != null )
				{
					childTransform = childTransformGameObject.transform;
				}
			}
			else
			{
				childTransform = parent.Find( name );
			}

			if( childTransform == null )
			{
				childTransformGameObject = new GameObject( name );
				// A null parent leaves the new object at the scene root.
				childTransformGameObject.transform.parent = parent;
				return childTransformGameObject;
			}
			else
			{
				return childTransform.gameObject;
			}
		}
	}
}
