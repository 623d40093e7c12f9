using UnityEngine;

/// <summary>
/// The teaser button of the current museum space (ConfigManager AppliSpaceName): shown with the space name when there is one.
/// </summary>
public class UIButtonSpaceTeaser : MonoBehaviour
{
    public UILabel uiLabelSpaceName;

    public void Refresh()
    {
        string spaceName = (string)ConfigManager.Instance[RALVETOConstants.AppliSpaceName];
        if (uiLabelSpaceName != null)
        {
            uiLabelSpaceName.text = spaceName;
        }
        gameObject.SetActive(!string.IsNullOrEmpty(spaceName));
    }
}
