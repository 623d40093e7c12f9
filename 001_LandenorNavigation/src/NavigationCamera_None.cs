/*
 * Camera mode that adds nothing to the base camera behaviour.
 */
using Landenor.Helpers;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Events;

namespace Landenor.Navigation
{
    public class NavigationCamera_None : NavigationCamera
    {
    }
}
