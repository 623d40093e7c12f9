using System.Collections.Generic;
using UnityEngine;

namespace HelpersGameObject
{
    public static class HelpersGameObject
    {
        /// <summary>
        /// SetActiveRecursively(state) except for the objects of excludedTrees and otherExcludedTrees (left as they are, with their children)
        /// and of excludedObjects (left as they are, their children are set).
        /// </summary>
        public static void SetActiveRecursively(this GameObject gameObject, bool state, List<GameObject> excludedTrees, List<GameObject> otherExcludedTrees, List<GameObject> excludedObjects = null)
        {
            if ((excludedTrees != null && excludedTrees.Contains(gameObject)) || (otherExcludedTrees != null && otherExcludedTrees.Contains(gameObject)))
            {
                return;
            }
            if (excludedObjects == null || !excludedObjects.Contains(gameObject))
            {
                gameObject.SetActive(state);
            }
            foreach (Transform child in gameObject.transform)
            {
                SetActiveRecursively(child.gameObject, state, excludedTrees, otherExcludedTrees, excludedObjects);
            }
        }
    }
}
