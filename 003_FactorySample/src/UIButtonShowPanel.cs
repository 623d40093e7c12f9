using UnityEngine;


// Shows a hidden panel and hides current panel.
// Usage: Drag the desired panels onto this script's fields.
public class UIButtonShowPanel : MonoBehaviour
{
    public UIPanel uiPanel;
    public Switcher switcher;
    public UIPanel uiPanelNext;
    public bool hide = true;



    public void OnClick()
    {
        if (!this.enabled)
        {
            return;
        }
        if (switcher == null)
        {
            ShowNextPanel();
        }
        else
        {
            // With a switcher, the panel swap waits until the switcher's frame count has passed.
            switcher.SwitchBegin(ShowNextPanel);
        }
    }

    public void ShowNextPanel()
    {
        // With hide off, the current panel stays active alongside the next one.
        if (hide)
        { uiPanel.gameObject.active = false; }
        uiPanelNext.gameObject.active = true;
    }
}
