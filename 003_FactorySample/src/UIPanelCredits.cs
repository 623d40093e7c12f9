using System.Collections.Generic;
using HelpersGameObject;
using UnityEngine;

/// <summary>
/// The credits panel
/// </summary>
public class UIPanelCredits : ActiveRecursively
{
    // The panel header atlas sprite name
    public string panelHeaderAtlasSpriteName;

    // The credits label
    public UILabel uiLabelCredits;

    #region Life cycle
    /// <summary>
    /// My component has been enabled
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        string appliLanguageIndex = (string)ConfigManager.Instance[RALVETOConstants.AppliLanguageCode];
        Dictionary<string, string> xmlConfigCreditsTexts = (Dictionary<string, string>)ConfigManager.Instance[RALVETOConstants.XMLConfigCreditsTexts];
        // Throws if the current language code has no credits text entry in the config.
        uiLabelCredits.text = xmlConfigCreditsTexts[appliLanguageIndex];
        // The draggable panel's position is reset every time the credits panel is enabled.
        GetComponentInChildren<UIDraggablePanel>().ResetPosition();
    }

    /// <summary>
    /// My component has been disabled
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
    }

    #endregion
}
