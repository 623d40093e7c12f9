using UnityEngine;

/// <summary>
/// An item of a slideshow grid: its focus mark is shown while it has the focus.
/// </summary>
public class ItemSlideShow : MonoBehaviour
{
    public GameObject focusGameObject;

    public bool hasFocus { get; protected set; }

    public void SetFocus(bool hasFocus)
    {
        this.hasFocus = hasFocus;
        if (focusGameObject != null)
        {
            focusGameObject.SetActive(hasFocus);
        }
    }
}
