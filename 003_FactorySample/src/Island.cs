using UnityEngine;

/// <summary>
/// A selectable island of the 3D museum: its mesh and its handle (collider and Ilot with the points of view on its artworks).
/// </summary>
public class Island : MonoBehaviour
{
    public Transform handle;
    public GameObject meshGameObject;
}
