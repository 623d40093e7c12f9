using UnityEngine;
using Landenor.Helpers.DesignPatterns;

/// <summary>
/// The 3D map panel: its camera, and the name of the last 3D level loaded (observed).
/// </summary>
public class UIPanel3DMap : MonoBehaviour
{
    public Camera mainCamera3DMap;
    public ObserverSubjectString levelName = new ObserverSubjectString(null);

    public void Awake()
    {
        levelName.sender = this;
    }
}
