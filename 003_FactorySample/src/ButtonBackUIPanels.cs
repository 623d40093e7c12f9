/*
 * Shows button only while the panel stack holds more than one panel, resyncing on each refresh
 * event while enabled and hiding it when disabled.
 */
using UnityEngine;

using Landenor.Helpers.DesignPatterns;

public class ButtonBackUIPanels : MonoBehaviour
{
	public GameObject button;

	public void OnEnable()
	{
		BackUIPanels.Instance.onRefreshEvent += OnBackRefresh;
		OnBackRefresh();
	}
	
	public void OnDisable()
	{
		BackUIPanels.Instance.onRefreshEvent -= OnBackRefresh;
        if (button != null)
        {
            button.SetActive(false);
        }
	}

	public void OnBackRefresh()
	{
		button.SetActive(BackUIPanels.Instance != null && BackUIPanels.Instance.uiPanelsStack.Count > 1);                
	}
		
	public void OnClick()
	{
	}
}
