using UnityEngine;

/// <summary>
/// Outlines on screen the bounds of an object seen from a camera: the quad (pixel units, screen centre origin) covers them.
/// </summary>
public class UIPanelOutlinerQuad : MonoBehaviour
{
    public Camera renderingCamera;
    public GameObject boundingGameObject;
    public Transform quad;

    public void LateUpdate()
    {
        if (renderingCamera == null || boundingGameObject == null || quad == null)
        {
            return;
        }
        Bounds bounds = Landenor.Helpers.Math.GetGameObjectBounds(boundingGameObject, Landenor.Helpers.Math.BoundsComputationType.GlobalRenderer);
        Bounds viewport = Landenor.Helpers.Math.GetViewportBounds(bounds, renderingCamera);
        quad.localPosition = new Vector3((viewport.center.x - 0.5f) * Screen.width, (viewport.center.y - 0.5f) * Screen.height, quad.localPosition.z);
        quad.localScale = new Vector3(viewport.size.x * Screen.width, viewport.size.y * Screen.height, 1f);
    }
}
