using UnityEngine;

/// <summary>
/// The artwork more informations panel
/// </summary>
public class UIPanelMoreInfos : MonoBehaviour
{
}
