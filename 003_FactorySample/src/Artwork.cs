using UnityEngine;

/// <summary>
/// An artwork of the 3D museum: its database inventory number and its mesh.
/// </summary>
public class Artwork : MonoBehaviour
{
    public string inventoryNr;
    public GameObject meshGameObject;
}
