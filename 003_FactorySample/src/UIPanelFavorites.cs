using RALVETO.Commons;
using RALVETO.Navigation;
using HelpersGameObject;
using Elvevel;
using UnityEngine;

/// <summary>
/// The Favorites 
/// </summary>
public class UIPanelFavorites : UIPanelSlideShow
{
}
