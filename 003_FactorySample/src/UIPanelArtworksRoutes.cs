using RALVETO.Parcours;
using HelpersGameObject;
using Elvevel;
using UnityEngine;

/// <summary>
/// The Artworks route(s) screen.
/// Its the same screen as UIPanelRoute except that we can't launch a route from it.
/// </summary>
public class UIPanelArtworksRoutes : UIPanelRoutes
{
    #region Protected Methods
    /// <summary>
    /// Initialize the component's panel grid from xml configuration
    /// </summary>
    protected override void InitializeGrid()
    {
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Launch a specific route
    /// </summary>
    /// <param name="id">Route id</param>
    public override void LaunchRoute(int id)
    {
        // We can't launch a route from the panel artworks layer !
        gameObject.SetActive(false);

    }
    #endregion
}
