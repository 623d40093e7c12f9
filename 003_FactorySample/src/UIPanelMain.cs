using System;
using UnityEngine;
using System.Collections.Generic;
using HelpersGameObject;
using HelpersResources;
using WWWLoaderManager = Landenor.Helpers.WWWLoaderManager;
using WWWLoader = Landenor.Helpers.WWWLoader;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(UIDragPanelContentsExt))]
[RequireComponent(typeof(SnapDraggablePanel))]
[RequireComponent(typeof(AnimationEvents))]
public class UIPanelMain : MonoBehaviour
{
    #region Public members
    // The background texture (half part of the entire image)
    public UITexture uiTextureBg;

    // Children parcours button
    public UIImageButton uiImageButtonParcoursEnfants;

    // FSL parcours button
    public UIImageButton uiImageButtonParcoursFSL;

    // Space teaser panel
    public UIButtonSpaceTeaser uiButtonSpaceTeaser;

    // Panels panel
    public UIDraggablePanelExt uiDraggablePanelPanels;

    // Panels grid
    public UIGridExt uiGridPanels;

    // The pager scrollbar
    public UIScrollBar uiScrollBar;
    #endregion

    #region Protected members
    // Ref to 'this' snap draggable panel component
    protected SnapDraggablePanel snapDraggablePanel;

    // The current snap index
    protected int _currentSnapIndex = 0;
    protected int currentSnapIndex
    {
        get
        {
            return _currentSnapIndex;
        }
        set
        {
            _currentSnapIndex = value;
        }
    }
    #endregion

    #region Life cycle
    public void Awake()
    {
        snapDraggablePanel = GetComponent<SnapDraggablePanel>();
        
        // Load map picture
        string urlMapPicture = string.Format("{0}/{1}", (string)ConfigManager.Instance[RALVETOConstants.XMLConfigImagesPathname], (string)ConfigManager.Instance[RALVETOConstants.XMLConfigMainBackgroundImageFilename]);
        string fileLocation = Landenor.Helpers.Resources.GetWWWFileResourceLocation(urlMapPicture, Landenor.Helpers.Resources.Location.OutOfUnityPackage);
        // Loading is asynchronous; the texture is applied later in OnResourceLoaded.
        WWWLoaderManager.Instance.Load(fileLocation, OnResourceLoaded);
    }

	/// <summary>
	/// My component has been enabled
	/// </summary>
	public void OnEnable()
    {
        // The three buttons in the list get their visibility set one by one below.
        gameObject.SetActiveRecursively(true, new List<GameObject>() { uiImageButtonParcoursEnfants.gameObject, uiImageButtonParcoursFSL.gameObject, uiButtonSpaceTeaser.gameObject}, null);
        GetComponent<AnimationEvents>().ResetEvents();

        // Parcours FSL button visibility
        bool doDisplayParcoursFSLButton =  ConfigManager.Instance[RALVETOConstants.AppliUserLanguageCode] != null 
                                            && ConfigManager.Instance[RALVETOConstants.XMLConfigFSLLanguageCode] != null 
                                            && (string)ConfigManager.Instance[RALVETOConstants.AppliUserLanguageCode] == (string)ConfigManager.Instance[RALVETOConstants.XMLConfigFSLLanguageCode];
        uiImageButtonParcoursFSL.gameObject.SetActive(doDisplayParcoursFSLButton);


        // Parcours enfants bouton visibility
        if (!doDisplayParcoursFSLButton)
        {
            // Get value for parcours enfants
            if (string.IsNullOrEmpty((string)ConfigManager.Instance[RALVETOConstants.XMLConfigWebPathname])
               || ConfigManager.Instance[RALVETOConstants.XMLConfigChildrenRoutesLocalWebPages] == null
               || string.IsNullOrEmpty((string)ConfigManager.Instance[RALVETOConstants.AppliUserLanguageCode]))
            {
                DeviceDependentBackofficeService.Instance.LogError("UIButtonChildrenRouteLocalWebPage.OnClick() Children route local web page config parameters not set ! Check your config.xml.");
                uiImageButtonParcoursEnfants.gameObject.SetActive(false);
            }
            else
            {
                string localWebPageUniqueKey = (string)ConfigManager.Instance[RALVETOConstants.AppliUserLanguageCode];
                Dictionary<string, string> localWebPages = (Dictionary<string, string>)ConfigManager.Instance[RALVETOConstants.XMLConfigChildrenRoutesLocalWebPages];
                // Children button shows only when a local web page exists for the user language.
                uiImageButtonParcoursEnfants.gameObject.SetActive(localWebPages.ContainsKey(localWebPageUniqueKey));
            }
        }
        
        // Left right buttons
        RegisterLRButtonsClickMethods();
        ShowLRButtons(true);
    }

        /// <summary>
	/// My component has been disabled
	/// </summary>
	public void OnDisable()
    {
        // Keeps the object inactive even when only this component was disabled.
        gameObject.SetActive(false);
        // Any exception while hiding or unbinding is swallowed, so OnDisable always completes.
        try
        {
            ShowLRButtons(false);
            UnRegisterLRButtonsClickMethods();
        }
        catch (Exception) {}
    }

    /// <summary>
    /// Unity message: called once per frame when the component is enabled and when it has not been destroyed.
    /// </summary>
    public void Update()
    {
        // Picks up snap changes made by dragging, not only by the arrow buttons.
        if (snapDraggablePanel != null && currentSnapIndex != snapDraggablePanel.CurrentSnapIndex)
        {
            currentSnapIndex = snapDraggablePanel.CurrentSnapIndex;
            ShowLRButtons(true);
        }

        UpdateAnimation();

        // Scroll the image (half the entire image)
        if (uiTextureBg.material != null && uiTextureBg.material.mainTexture != null)
        {
            // Pans the texture over its width beyond the screen. For example, with a 2048 px
            // texture and a 1024 px screen, x is +512 at scroll 0 and -512 at scroll 1.
            uiTextureBg.transform.localPosition = new Vector3(-(uiScrollBar.scrollValue - 0.5f)*(uiTextureBg.material.mainTexture.width - Screen.width), uiTextureBg.transform.localPosition.y, uiTextureBg.transform.localPosition.z);
        }
    }
        #endregion

    #region Events processing
        /// <summary>
	    /// This UIPanelMain's background texture has been loaded
	    /// </summary>
	    /// <param name="wwwLoader"></param>
	    public void OnResourceLoaded(WWWLoader wwwLoader)
        {
            // On error the texture is left unchanged and not shown.
            if (wwwLoader.www.error == null)
		    {
                uiTextureBg.material.mainTexture = wwwLoader.www.texture;
                uiTextureBg.MarkAsChanged();
                uiTextureBg.MakePixelPerfect();
                uiTextureBg.enabled = true;

                // Setting color after Begin starts the texture transparent, so it fades in to
                // opaque white over one second.
                NGUI.TweenColor tweenColor = NGUI.TweenColor.Begin(uiTextureBg.gameObject, 1.0f, new Color(1f, 1f, 1f, 1f));
                tweenColor.method = NGUI.UITweener.Method.EaseInOut;
                tweenColor.color = new Color(1f, 1f, 1f, 0f);
                tweenColor.enabled = true;
            }
        }
    #endregion

    #region Public Methods
    /// <summary>
    /// Header sprite setter (the header sprite is not changed by this panel)
    /// </summary>
    /// <param name="headerSpriteName">Header sprite atlas name</param>
    public void SetHeaderSprite(string headerSpriteName)
    {
    }

    /// <summary>
    /// Set the space name
    /// </summary>
    /// <param name="spaceName">The space name to set</param>
    public void SetSpaceName(string spaceName)
    {
        ConfigManager.Instance[RALVETOConstants.AppliSpaceName] = spaceName;
        uiButtonSpaceTeaser.Refresh();
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Update this object animation from the pager scrollbar position
    /// </summary>
    protected void UpdateAnimation()
    {
        AnimationState animationState = animation[animation.clip.name];
        // Scrubs the clip from the scrollbar. For example, a 4 s clip at scroll 0.25 sits at 1 s.
        animationState.time = animationState.length * uiScrollBar.scrollValue;
        if (!animation.isPlaying)
        {
            // Speed 0 stops the clip from advancing by itself, so only the scrollbar moves it.
            animationState.speed = 0.0f;
            animation.Play();
        }

        // Keeps the animation events in step with the scrubbed time.
        GetComponent<AnimationEvents>().currentTime = animationState.time;
    }

    /// <summary>
    /// LR buttons on/off
    /// </summary>
    /// <param name="show">to Show / Hide</param>
    protected void ShowLRButtons(bool show)
    {
        // Left is hidden on the first snap and right on the last. With 3 grid children, right
        // hides at index 2.
        Main.Instance.uiPanelCommonWidgets.buttonLeft.Show(show && snapDraggablePanel.CurrentSnapIndex != 0);
        Main.Instance.uiPanelCommonWidgets.buttonRight.Show(show && snapDraggablePanel.CurrentSnapIndex != uiGridPanels.transform.childCount - 1);
    }

	/// <summary>
	/// Register LR buttons processing methods
	/// </summary>
    protected void RegisterLRButtonsClickMethods()
    {
        // The message names must match ClickLeftButton and ClickRightButton. Renaming either
        // method breaks the binding.
        Main.Instance.uiPanelCommonWidgets.buttonLeft.BindUIButtonMessage(gameObject, "ClickLeftButton");
        Main.Instance.uiPanelCommonWidgets.buttonRight.BindUIButtonMessage(gameObject, "ClickRightButton");
    }

	/// <summary>
	/// Stop processing LR buttons events
	/// </summary>
    protected void UnRegisterLRButtonsClickMethods()
    {
        // A null target unbinds the shared buttons so other panels can bind them.
        Main.Instance.uiPanelCommonWidgets.buttonLeft.BindUIButtonMessage(null, String.Empty);
        Main.Instance.uiPanelCommonWidgets.buttonRight.BindUIButtonMessage(null, String.Empty);
    }

    /// <summary>
    /// Left button clicked: go to the previous panel
    /// </summary>
    protected void ClickLeftButton()
    {
        SetSnapIndex(snapDraggablePanel.CurrentSnapIndex - 1);
    }

    /// <summary>
    /// Right button clicked: go to the next panel
    /// </summary>
    protected void ClickRightButton()
    {
        SetSnapIndex(snapDraggablePanel.CurrentSnapIndex + 1);
    }

    /// <summary>
    /// Set snap index
    /// </summary>
    /// <param name="index"></param>
    protected void SetSnapIndex(int index)
    {
        if (snapDraggablePanel == null)
            return;

        // UpdateSnap takes a relative offset, hence the difference from the current index.
        snapDraggablePanel.UpdateSnap(index - snapDraggablePanel.CurrentSnapIndex);
        // Resynchronised here so Update does not see a change and refresh the buttons again.
        currentSnapIndex = snapDraggablePanel.CurrentSnapIndex;

        ShowLRButtons(true);
    }
    #endregion
}
