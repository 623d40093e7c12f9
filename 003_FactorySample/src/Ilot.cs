using System;
using UnityEngine;
using Landenor.Navigation;

/// <summary>
/// The points of view (POI) of an island on its artworks, found from the navigation camera position.
/// </summary>
public class Ilot : MonoBehaviour
{
    [Serializable]
    public class POI
    {
        public Artwork artwork;
        // camera position, relative to the ilot position
        public Vector3 pos;
    }

    public POI[] pois;
    public float boundingScale = 1f;

    public POI GetNearest()
    {
        float d;
        float a;
        return GetNextNearest(0, out d, out a);
    }

    /// <summary>
    /// clockwise 0: the POI nearest to the camera; 1 (clockwise) or -1: the next POI around the ilot past the camera direction, the nearest if none.
    /// d is its distance to the camera, a its angle around the ilot from the camera (degrees, clockwise seen from above).
    /// </summary>
    public POI GetNextNearest(int clockwise, out float d, out float a)
    {
        d = 0f;
        a = 0f;
        if (pois == null || pois.Length == 0)
        {
            return null;
        }
        Vector3 viewer = NavigationManager.Instance.Camera.transform.position;
        float viewerAngle = Mathf.Atan2(viewer.x - transform.position.x, viewer.z - transform.position.z) * Mathf.Rad2Deg;
        POI nearest = null;
        POI next = null;
        float nearestDistance = float.MaxValue;
        float nextTurn = float.MaxValue;
        foreach (POI poi in pois)
        {
            float distance = Vector3.Distance(viewer, transform.position + poi.pos);
            float turn = Mathf.Repeat(clockwise * Mathf.DeltaAngle(viewerAngle, Mathf.Atan2(poi.pos.x, poi.pos.z) * Mathf.Rad2Deg), 360f);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = poi;
            }
            if (clockwise != 0 && turn > 1f && turn < nextTurn)
            {
                nextTurn = turn;
                next = poi;
            }
        }
        POI found = next ?? nearest;
        d = Vector3.Distance(viewer, transform.position + found.pos);
        a = Mathf.DeltaAngle(viewerAngle, Mathf.Atan2(found.pos.x, found.pos.z) * Mathf.Rad2Deg);
        return found;
    }
}
