/*
 * Rescales the object to match the main texture of material whenever that texture changes, using
 * the scale seen on the first update as the base.
 */
using UnityEngine;

using Landenor.Helpers;

public class ScaleToFitTextureAspectRatio : MonoBehaviour {

    public Material material;
	
	protected bool initialized;

    protected Vector3 localScaleOnAwake = Vector3.one;

	protected Texture lastTexture = null;
	
	public bool noFit = true;
	
	public void Update () 
	{	
		// if material not set don't update scale
		if (material == null)
		{
			return;
		}

		if (!initialized)
		{
			initialized = true;			
			localScaleOnAwake = this.transform.localScale;
			lastTexture = null;
		}
				
		if ( (material.mainTexture) != lastTexture && material.mainTexture != null )
		{
			lastTexture = material.mainTexture;
			
			// With noFit, fits is texture size over the base, so x and y become the pixel size:
			// base (2,1) and a 512x256 texture give fits (256,256,1) and scale (512,256).
			Vector3 fits = (noFit)? new Vector3(lastTexture.width/localScaleOnAwake.x, lastTexture.height/localScaleOnAwake.y, 1f):
									Landenor.Helpers.Math.ScaleToFitExtents(new Vector2(lastTexture.width, lastTexture.height), 
										new Vector2(localScaleOnAwake.x, localScaleOnAwake.y));
			this.transform.localScale = Vector3.Scale(localScaleOnAwake, fits);
		}
	}
}
