/*
 * On enable, runs the base slide-show setup, then InitializeGrid and RefreshFocus; InitializeGrid
 * and LaunchRoute are empty virtual hooks.
 */
using UnityEngine;

public class UIPanelRoutes : UIPanelSlideShow
{
	public GameObject prefabRoute;
	protected bool gridInitialized;
	
    public override void OnEnable()
    {
        base.OnEnable();

        InitializeGrid();
        RefreshFocus();
    }
	
	protected virtual void InitializeGrid()
	{
	}

    public virtual void LaunchRoute(int id)
    {
    }
}
