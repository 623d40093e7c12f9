/*
 * Every frame, in the editor too, rebuilds the camera projection as an off-center frustum shifted
 * by center, sized from the near-plane half extents of both fields of view.
 */
using UnityEngine;


[ExecuteInEditMode]
public class AsymetricCamera : MonoBehaviour 
{		
	public 	Vector2 center = new Vector2(0f, 0f); // created bias if different from 0 
	
	public void Update()
	{	
		float fovY		= Mathf.Deg2Rad * camera.fov;
		float fovX		= Landenor.Helpers.Math.ComputeHorizontalFov(fovY, camera.aspect);
			
		float hy		= camera.nearClipPlane * Mathf.Tan(fovY * 0.5f);
		float hx		= camera.nearClipPlane * Mathf.Tan(fovX * 0.5f);
							
		// Center (0,0) gives symmetric bounds of plus and minus hy and hx; center.x 0.5 gives
		// right 0.5 hx and left -1.5 hx.
		float top		= (1 - center.y) * hy;
		float bottom	= (-1 - center.y) * hy;
		float right		= (1 - center.x) * hx ;
		float left		= (-1 - center.x) * hx;
		
		camera.projectionMatrix = Landenor.Helpers.Math.ComputePerspectiveOffCenterCameraProjectionMatrix(left, right, bottom, top, camera.nearClipPlane, camera.farClipPlane);
	}
}
