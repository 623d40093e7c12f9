/*
 * A scene-wide singleton that other scripts use to reach the UI panels, the island viewer and the
 * switcher. At start it sizes and shows the back button and begins recording the name of each 3D
 * level the map panel reports.
 */
using Landenor.Navigation;
using System;
using UnityEngine;
using Landenor.Helpers.DesignPatterns;

public class Main : MonoBehaviour
{
	public ApplyAdaptiveUIWidgets 	buttonBack;
    public UIPanelOeuvre            uiPanelOeuvre;
    public UIPanelMoreInfos uiPanelMoreInfos;
    public UIPanelCommonWidgets    uiPanelCommonWidgets;
    public UIPanel3DMap             uiPanel3DMap;
    public IslandViewer             islandViewer;
    public UIPanelOutlinerQuad      uiPanelOutlinerQuad;
    public Switcher                 switcher;
    private string _last3DLevelNameLoaded;
    public string last3DLevelNameLoaded { get { return _last3DLevelNameLoaded; } }


    public static Main Instance
	{
		get
		{
			return SingletonSceneOnlyGameObjectWithComponent<Main>.Instance;
		}
	}
	
	void Start ()
	{
        ConfigManager configManager = ConfigManager.Instance;

		// Limits the back button to a square a tenth of the screen height, e.g. 108 by 108 on a
		// screen 1080 pixels high. UpdateNow applies the limit at once.
		Vector2 buttonBackMaxExtents = new Vector2 (Screen.height * 0.1f, Screen.height * 0.1f);
		this.buttonBack.maxExtents = buttonBackMaxExtents;
        this.buttonBack.UpdateNow();
		UIImageButtonExtended buttonBackWidget = this.buttonBack.uiWidget.transform.parent.GetComponent<UIImageButtonExtended>();
		buttonBackWidget.gameObject.SetActive(true);

        // Each applied change of the map panel's level name is stored for last3DLevelNameLoaded.
        uiPanel3DMap.levelName.OnAppliedChange += OnLevel3DLoaded;
    }

    void OnLevel3DLoaded(object sender, ObserverSubject<String>.ChangeEventArgs args)
    {
        _last3DLevelNameLoaded = args.newValue;
    }


}
