using System;
using System.Collections.Generic;
using HelpersGameObject;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIPanelIsland : MonoBehaviour
{
    #region Public members
    // Left button ref
    public UIImageButtonExtended uiButtonLeft;
    // Right button ref
    public UIImageButtonExtended uiButtonRight;
    #endregion

    #region Protected members
    // If displayed
    protected bool visible;
    #endregion

    #region Life cycle
    /// <summary>
    /// Unity message: called when this object is enabled 
    /// </summary>
    public void OnEnable()
    {
        if (uiButtonLeft != null)
        {
            // Only the left button's animation end is listened to. It alone deactivates the panel
            // after a hide.
            uiButtonLeft.GetComponent<UIWidgetAnimated>().onShowHideAnimationEnd += OnShowHideAnimationEnd;
        }
    }

    /// <summary>
    /// Unity message: called when this object is disabled 
    /// </summary>
    public void OnDisable()
    {
        // Reset so the next Show(true) is not skipped by the same-state check.
        visible = false;
        if (uiButtonLeft != null)
        {
            uiButtonLeft.GetComponent<UIWidgetAnimated>().onShowHideAnimationEnd -= OnShowHideAnimationEnd;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Show/Hide the panel
    /// </summary>
    /// <param name="visible"></param>
    public void Show(bool visible)
    {
        // Asking for the current state again does nothing and restarts no animation.
        if (visible == this.visible)
            return;

        this.visible = visible;

        // Without a loaded island there is nothing else to update, so the whole object is simply
        // toggled.
        if (Main.Instance.islandViewer.island == null || Main.Instance.islandViewer.island.handle == null)
        {
            gameObject.SetActive(visible);
            return;
        }
        if (uiButtonLeft != null  && uiButtonRight != null)
        {
            // The arrow buttons are passed apart from the rest because their visibility is driven
            // by their own show/hide animation below.
            gameObject.SetActiveRecursively(visible, null, new List<GameObject>() { uiButtonLeft.gameObject, uiButtonRight.gameObject }, visible ? null : new List<GameObject>() { gameObject });
        }

        Ilot ilot = Main.Instance.islandViewer.island.handle.GetComponent<Ilot>();
        // With more than one POI the arrows animate, and their animation end hides the panel.
        // Otherwise nothing animates, so a hide must deactivate the panel at once.
        if (ilot.pois.Length > 1)
        {
            if (uiButtonLeft != null && uiButtonRight != null)
            {
                uiButtonLeft.GetComponent<UIWidgetAnimated>().Show(visible);
                uiButtonRight.GetComponent<UIWidgetAnimated>().Show(visible);
            }
        }
        else
        {
            if (!visible)
            {
                gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Events Callback methods
    /// <summary>
    /// Delegate called on the end of the show / hide animation
    /// </summary>
    /// <param name="show">if we are just showing our component</param>
    public void OnShowHideAnimationEnd(bool show)
    {
        if (!show)
        {
            gameObject.SetActive(false);
        }
    }
    #endregion
}
