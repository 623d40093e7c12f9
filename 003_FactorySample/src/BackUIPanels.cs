/*
 * Keeps a singleton stack of UI panels for back navigation. Push deactivates the current top
 * before adding the new panel. Back removes the top and asks onBackEvent whether to go on. It then
 * lets switcher run a transition whose callback hides the old panel, shows the new top and raises
 * onRefreshEvent. _backInProgress blocks further Back calls until that callback runs.
 */
using System;

using UnityEngine;

using Landenor.Helpers.DesignPatterns;

public class BackUIPanels : MonoBehaviour
{ 
	/// <summary>
	/// Returning false cancels the back step; with several handlers only the last handler's return
	/// value counts.
	/// </summary>
	public delegate bool OnBackDelegate();		
	
	public delegate void OnRefreshDelegate();		
	
	public event OnBackDelegate onBackEvent;
	
	public event OnRefreshDelegate onRefreshEvent;
		
	public Switcher switcher;
	
	public static BackUIPanels Instance
	{
		get
		{
			return SingletonAssignGameObjectWithComponent<BackUIPanels>.Instance;
		} 
		set
		{
			SingletonAssignGameObjectWithComponent<BackUIPanels>.Instance = value;
		} 
	}
	
	protected bool _backInProgress;
	
	public bool backInProgress
	{
		get
		{
			return _backInProgress;
		}
	}	
	
	protected System.Collections.Generic.List<UIPanel> _uiPanelsStack = new System.Collections.Generic.List<UIPanel>();

    /// <summary>
    /// A read-only wrapper, so callers can count panels but not change the stack.
    /// </summary>
    public System.Collections.Generic.IList<UIPanel> uiPanelsStack
    {
        get
        {
            return _uiPanelsStack.AsReadOnly();
        }
    }

	public void Awake()
	{
		Instance = this;
	}
		
	/// <summary>
	/// Replaces the whole stack with one panel without changing any panel's active state.
	/// </summary>
	public void ResetStack(UIPanel uiPanel)
	{
		Debug.Log(string.Format("BackUIPanels.ResetStack({0})", uiPanel));		
        _uiPanelsStack.Clear();
        _uiPanelsStack.Add(uiPanel);        
		Refresh();
	}
	
	/// <summary>
	/// Hides the current top but does not activate the pushed panel.
	/// </summary>
	public void Push(UIPanel uiPanel)
	{
		Debug.Log(string.Format("BackUIPanels.Push({0})", uiPanel));
		if (_uiPanelsStack.Count > 0)
		{
			UIPanel currentUiPanel = _uiPanelsStack[_uiPanelsStack.Count - 1];
			currentUiPanel.gameObject.active = false;
		}							
		_uiPanelsStack.Add(uiPanel);
		Refresh();
	}
	
	/// <summary>
	/// The stack must not be empty, since the top index is read first; silent skips the refresh
	/// event.
	/// </summary>
	public void Pop(bool silent)
	{
		Debug.Log(string.Format("BackUIPanels.Pop({0})", silent));
		UIPanel uiPanelToPop = _uiPanelsStack[_uiPanelsStack.Count - 1];
		_uiPanelsStack.RemoveAt(_uiPanelsStack.Count - 1);
		uiPanelToPop.gameObject.active = false;
		if (!silent)
		{
			Refresh();
		}
	}
	
	public void Pop()
	{	
		Pop(false);				
	}
	
	public void Back()
	{
		if (_backInProgress)
		{
			return;
		}
		
		// At least two panels are needed so one remains to be shown.
		if (_uiPanelsStack.Count < 2)
		{
			throw new Exception("BackUIPanels.Back() Empty panels stack !");
		}
		
        _backInProgress = true;
        
		UIPanel uiPanelToHide = _uiPanelsStack[_uiPanelsStack.Count - 1];
		
		_uiPanelsStack.RemoveAt(_uiPanelsStack.Count - 1);
		
		UIPanel uiPanelToShow = _uiPanelsStack[_uiPanelsStack.Count - 1];
		
		Debug.Log(string.Format("BackUIPanels.Back() Back from panel {0} to panel {1}", uiPanelToHide, uiPanelToShow));
		
		if (onBackEvent != null && !onBackEvent())
		{
			Debug.Log(string.Format("BackUIPanels.Back() Cancelling back from panel {0} to panel {1}", uiPanelToHide, uiPanelToShow));
			
			// Cancelling puts the removed panel back on top, restoring the stack.
			_uiPanelsStack.Add(uiPanelToHide);
			
			_backInProgress = false;
			
			return;
		} 	
		
     	switcher.SwitchBegin(() => {uiPanelToHide.gameObject.active = false;
									  uiPanelToShow.gameObject.active = true;
									  _backInProgress = false;									  
									  Refresh();                                      
									 } );            					         				
	}
	
	protected void Refresh()
	{
		if (onRefreshEvent != null)
		{
			onRefreshEvent();
		}
	}
}
