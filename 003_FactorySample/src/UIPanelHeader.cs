/*
 * Switches a panel header between showing only a sprite and showing a text label over a background
 * sprite. Set and both SetText overloads each set the mode, the label text, the sprite name and
 * the sprite's Y scale, then call Refresh to apply visibility. Enabling turns the back button on
 * and refreshes; disabling deactivates this object's whole hierarchy.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIPanelHeader : MonoBehaviour
{
    public enum Mode
    {
        Sprite,
        Text
    }
    
    public Mode mode;
    public UISprite uiSprite;
    public string backgroundAtlasSpriteName;
    public UILabel uiLabelText;
    public UIPanel uiPanelLabelText;
	public GameObject backButton;
    /// <summary>
    /// Y scale given to the sprite by Set and by the one-argument SetText; the two-argument SetText
    /// uses its height instead.
    /// </summary>
    public float originalHeight;
		
    public void OnEnable()
    {
        backButton.active = true;
        Refresh();
    }

    public void OnDisable()
    {
       
        this.gameObject.SetActiveRecursively(false);
    }
		
    public void Set(string spriteName)
    {
        mode = Mode.Sprite;
        uiLabelText.text = string.Empty;
		
        uiSprite.spriteName = spriteName;
        uiSprite.transform.localScale = new Vector3(uiSprite.transform.localScale.x, originalHeight, uiSprite.transform.localScale.z);
        Refresh();
    }

    public void SetText(string text)
    {
        mode = Mode.Text;
        uiLabelText.text = text;
		
        uiSprite.spriteName = backgroundAtlasSpriteName;
        uiSprite.transform.localScale = new Vector3(uiSprite.transform.localScale.x, originalHeight, uiSprite.transform.localScale.z);
        Refresh();
    }
	
     public void SetText(string text, float height)
    {
        mode = Mode.Text;
        uiLabelText.text = text;
		
        uiSprite.spriteName = backgroundAtlasSpriteName;
        uiSprite.transform.localScale = new Vector3(uiSprite.transform.localScale.x, height, uiSprite.transform.localScale.z);
        Refresh();
    }

    protected void Refresh()
    {
        uiSprite.gameObject.SetActiveRecursively(true);
        // The label panel is active only in Text mode, so Set hides the label as well as clearing
        // it.
        uiPanelLabelText.gameObject.SetActiveRecursively(mode == Mode.Text);
    }
}
