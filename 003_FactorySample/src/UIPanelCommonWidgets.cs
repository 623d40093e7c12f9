using UnityEngine;

/// <summary>
/// The widgets shared by the panels: the left/right arrows and the tips (shown for the panel owning them).
/// </summary>
public class UIPanelCommonWidgets : MonoBehaviour
{
    public UIWidgetAnimated buttonLeft;
    public UIWidgetAnimated buttonRight;
    public UIWidgetAnimated[] tips;

    public GameObject tipsOwner { get; set; }

    public void HideAllTips()
    {
        foreach (UIWidgetAnimated tip in tips)
        {
            tip.gameObject.SetActiveRecursively(false);
        }
    }
}
