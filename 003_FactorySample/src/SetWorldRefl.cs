/*
 * Every frame passes the camera's forward direction into the material's _WorldRefl vector, and
 * does nothing while either reference is unset.
 */
using UnityEngine;

using Landenor.Helpers;

public class SetWorldRefl : MonoBehaviour
{
    public Camera worldReflCamera;
    public Material material;

    public void Update()
    {
        if (worldReflCamera == null || material == null) { return; }
        material.SetVector("_WorldRefl", Landenor.Helpers.Math.ToVector4_w(worldReflCamera.transform.forward));

    }
}
