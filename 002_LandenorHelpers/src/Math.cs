using UnityEngine;

namespace Landenor.Helpers
{
	public static class Math
	{
		public enum BoundsComputationType
		{
			/// <summary>
			/// Union of the world bounds of the renderers of the object and its children.
			/// </summary>
			GlobalRenderer,
			/// <summary>
			/// Union of the meshes bounds of the object and its children, each placed by its transform.
			/// </summary>
			LandenorLocalGeometry
		}

		public static double Floor( double d )
		{
			return System.Math.Floor( d );
		}

		public static float Clamp( float value, float min, float max )
		{
			return value < min ? min : ( value > max ? max : value );
		}

		/// <summary>
		/// The value at t on the line through a (t=0) and b (t=1).
		/// </summary>
		public static float Extrapolate( float a, float b, float t )
		{
			return a + ( b - a ) * t;
		}

		public static Vector3 GetPositionFromOrthogonalMatrix( Matrix4x4 m )
		{
			return new Vector3( m.m03, m.m13, m.m23 );
		}

		public static Quaternion GetQuaternionFromOrthogonalMatrix( Matrix4x4 m )
		{
			return Quaternion.LookRotation( m.GetColumn( 2 ), m.GetColumn( 1 ) );
		}

		public static Vector3 GetScaleFromOrthogonalMatrix( Matrix4x4 m )
		{
			return new Vector3( m.GetColumn( 0 ).magnitude, m.GetColumn( 1 ).magnitude, m.GetColumn( 2 ).magnitude );
		}

		public static Vector4 ToVector4_w( Vector3 v )
		{
			return new Vector4( v.x, v.y, v.z, 0.0f );
		}

		/// <summary>
		/// The scale to apply to extents so that it gets the aspect ratio of size, while fitting into extents.
		/// </summary>
		public static Vector3 ScaleToFitExtents( Vector2 size, Vector2 extents )
		{
			float scale = Mathf.Min( extents.x / size.x, extents.y / size.y );
			return new Vector3( size.x * scale / extents.x, size.y * scale / extents.y, 1.0f );
		}

		public static float ComputeHorizontalFov( float verticalFovRad, float aspect )
		{
			return 2.0f * Mathf.Atan( Mathf.Tan( verticalFovRad * 0.5f ) * aspect );
		}

		public static Matrix4x4 ComputePerspectiveOffCenterCameraProjectionMatrix( float left, float right, float bottom, float top, float near, float far )
		{
			Matrix4x4 m = new Matrix4x4();
			m[ 0, 0 ] = 2.0f * near / ( right - left );
			m[ 0, 2 ] = ( right + left ) / ( right - left );
			m[ 1, 1 ] = 2.0f * near / ( top - bottom );
			m[ 1, 2 ] = ( top + bottom ) / ( top - bottom );
			m[ 2, 2 ] = -( far + near ) / ( far - near );
			m[ 2, 3 ] = -( 2.0f * far * near ) / ( far - near );
			m[ 3, 2 ] = -1.0f;
			return m;
		}

		static Vector3[] GetCorners( Bounds bounds )
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			return new Vector3[]
			{
				new Vector3( min.x, min.y, min.z ), new Vector3( max.x, min.y, min.z ),
				new Vector3( min.x, max.y, min.z ), new Vector3( max.x, max.y, min.z ),
				new Vector3( min.x, min.y, max.z ), new Vector3( max.x, min.y, max.z ),
				new Vector3( min.x, max.y, max.z ), new Vector3( max.x, max.y, max.z )
			};
		}

		public static Bounds GetGameObjectBounds( GameObject gameObject, BoundsComputationType boundsComputationType )
		{
			Bounds bounds = new Bounds( gameObject.transform.position, Vector3.zero );
			bool first = true;
			if( boundsComputationType == BoundsComputationType.GlobalRenderer )
			{
				foreach( Renderer renderer in gameObject.GetComponentsInChildren<Renderer>() )
				{
					if( first )
					{
						bounds = renderer.bounds;
						first = false;
					}
					else
					{
						bounds.Encapsulate( renderer.bounds );
					}
				}
			}
			else
			{
				foreach( MeshFilter meshFilter in gameObject.GetComponentsInChildren<MeshFilter>() )
				{
					if( meshFilter.sharedMesh == null )
					{
						continue;
					}
					foreach( Vector3 corner in GetCorners( meshFilter.sharedMesh.bounds ) )
					{
						Vector3 point = meshFilter.transform.TransformPoint( corner );
						if( first )
						{
							bounds = new Bounds( point, Vector3.zero );
							first = false;
						}
						else
						{
							bounds.Encapsulate( point );
						}
					}
				}
			}
			return bounds;
		}

		/// <summary>
		/// The bounds of the world bounds corners projected into the camera viewport (z is the depth).
		/// </summary>
		public static Bounds GetViewportBounds( Bounds bounds, Camera camera )
		{
			Vector3[] corners = GetCorners( bounds );
			Bounds viewportBounds = new Bounds( camera.WorldToViewportPoint( corners[ 0 ] ), Vector3.zero );
			for( int i = 1; i < corners.Length; i++ )
			{
				viewportBounds.Encapsulate( camera.WorldToViewportPoint( corners[ i ] ) );
			}
			return viewportBounds;
		}

		/// <summary>
		/// True if the bounds are at least partly inside the camera frustum.
		/// </summary>
		public static bool IsVisibleFrom( Bounds bounds, Camera camera )
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			for( int i = 0; i < 6; i++ )
			{
				// Frustum planes: row3 + row0 (left), row3 - row0 (right), then rows 1 (bottom, top) and 2 (near, far).
				Vector4 plane = m.GetRow( 3 ) + ( i % 2 == 0 ? 1.0f : -1.0f ) * m.GetRow( i / 2 );
				Vector3 farthest = new Vector3( plane.x >= 0 ? max.x : min.x, plane.y >= 0 ? max.y : min.y, plane.z >= 0 ? max.z : min.z );
				if( plane.x * farthest.x + plane.y * farthest.y + plane.z * farthest.z + plane.w < 0 )
				{
					return false;
				}
			}
			return true;
		}
	}
}
