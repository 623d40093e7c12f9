/*
 * Shows the title and details of the artwork whose inventory number was last assigned to
 * currentArtwork. The artwork database is requested once, with a callback, by whichever of Awake
 * or a first assignment comes first. Refresh runs both on assignment and when loading completes,
 * so a number assigned before the data arrives is displayed once it does.
 */
using UnityEngine;

/// <summary>
/// The artwork panel: shows the database artwork of the current inventory number.
/// </summary>
public class UIPanelOeuvre : MonoBehaviour
{
    public UILabel uiLabelTitle;
    public UILabel uiLabelInfos;

    protected string _inventoryNr;
    protected bool _artworksLoadRequested;
    protected bool _artworksLoaded;

    public DBArtwork artwork { get; protected set; }

    // Inventory number of the shown artwork, null when the database has no such artwork
    public string currentArtwork
    {
        get
        {
            // Reads back the looked-up artwork, not the assigned number. An unknown number, or
            // data not yet loaded, gives null.
            return artwork != null ? artwork.inventoryNr : null;
        }
        set
        {
            _inventoryNr = value;
            Refresh();
        }
    }

    public void Awake()
    {
        LoadArtworks();
    }

    protected void LoadArtworks()
    {
        if (_artworksLoadRequested)
        {
            return;
        }
        _artworksLoadRequested = true;
        RALVETO_SerializedDBManager.Instance.LoadArtworks(OnArtworksLoaded);
    }

    protected void OnArtworksLoaded()
    {
        _artworksLoaded = true;
        Refresh();
    }

    protected void Refresh()
    {
        LoadArtworks();
        // Until the load callback has run, artwork stays null and both labels are cleared.
        artwork = _artworksLoaded && _inventoryNr != null ? RALVETO_SerializedDBManager.Instance.GetArtwork(_inventoryNr) : null;
        if (uiLabelTitle != null)
        {
            uiLabelTitle.text = artwork != null ? artwork.title : string.Empty;
        }
        if (uiLabelInfos != null)
        {
            uiLabelInfos.text = artwork != null ? string.Join("\n", new string[] { artwork.authorInfo, artwork.datation, artwork.material, artwork.origin }) : string.Empty;
        }
    }
}
