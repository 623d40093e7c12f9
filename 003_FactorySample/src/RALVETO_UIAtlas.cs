/*
 * Adds a mask texture to the atlas. When a replacement atlas is set, reads come from it while
 * writes go to this atlas's own field.
 */
using UnityEngine;

using NGUI;

[AddComponentMenu("NGUI/UI/RALVETO_Atlas")]
public class RALVETO_UIAtlas : UIAtlas
{
	[HideInInspector][SerializeField] public RALVETO_UIAtlas mReplacementMask = null;

	protected Texture _mask = null;
  	[HideInInspector][SerializeField] public Texture mask
	{
        get
        {
            return mReplacementMask != null ? mReplacementMask.mask : _mask;
        }

        set
        {
            _mask = value;
        }
	}
}
