/*
 * Loads the artwork list once from a language-specific XML file and serves lookups from it.
 * LoadArtworks queues each callback and starts a single download coroutine. The coroutine
 * deserializes the XML into config, then runs and clears the queue; after that, new callers are
 * called back at once. The artworks property and both lookups read config directly, so they need
 * the load to have finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Landenor.Helpers;
using UnityEngine;
using System.Linq;

/// <summary>
/// Database has 2 versions:
/// One that gets all specific Datas via XML parsing
/// One that is build from storing a serialized version of this XML parsing and restoring it during runtime
/// </summary>
public class RALVETO_SerializedDBManager : MonoBehaviour
{
    public delegate void OnArtworksLoaded();

    public string xmlFileName;
    public Landenor.Helpers.Resources.Location location;
    private string appliLanguageCode;
    private RALVETODatasConfig config;
    private bool artworksLoaded = false;
    private List<OnArtworksLoaded> waitingCallBacks = new List<OnArtworksLoaded>();

    /// <summary>
    /// Inserts an underscore and the language code before the extension, so "Data/db.xml" with "FR"
    /// gives "Data/db_FR.xml"; relies on LoadArtworks having set appliLanguageCode first.
    /// </summary>
    protected string xmlAbsoluteUri
    {
        get {
            string tmpFilename = Path.GetFileNameWithoutExtension(xmlFileName) + "_" + appliLanguageCode;
            string tmpExt = Path.GetExtension(xmlFileName);
            string tmpPath = Path.GetDirectoryName(xmlFileName);

            string newFilename = tmpPath + "/" + tmpFilename + tmpExt;

            return newFilename;
        }
    }

    // Accessors :
    public static RALVETO_SerializedDBManager Instance { get { return Landenor.Helpers.DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<RALVETO_SerializedDBManager>.Instance; } }

    public List<DBArtwork> artworks
    {
        get
        {
            return config.artworks;
        }
    }

    #region Artworks

    public void LoadArtworks(OnArtworksLoaded callback)
    {
        if (config != null)
        {
            callback();
            return;
        }
        waitingCallBacks.Add(callback);

        // artworksLoaded marks that the download has started, not finished, so later calls only
        // queue their callback while the coroutine runs.
        if (artworksLoaded == true)
            return;
        artworksLoaded = true;
        Debug.LogWarning("RALVETO_SerializedDBManager : LoadArtworks");

        // The cast throws InvalidCastException if the stored value is not a string; null or empty
        // falls back to "FR".
        appliLanguageCode = (string)(ConfigManager.Instance[RALVETOConstants.AppliLanguageCode]);

        if(string.IsNullOrEmpty(appliLanguageCode))
        {
            appliLanguageCode = "FR";
        }

        Debug.LogWarning("Got Language code : " + appliLanguageCode);

        string xmlFilePath = Landenor.Helpers.Resources.GetWWWFileResourceLocation(xmlAbsoluteUri, location);
        Debug.LogWarning("XMl URL of Database " + xmlFilePath);
        StartCoroutine(LoadArtworksXML(xmlFilePath));

    }

    private System.Collections.IEnumerator LoadArtworksXML(string xmlUrl)
    {
        Debug.LogWarning("Start Coroutine Load Databsae XML " + xmlUrl);
        WWW www = new WWW(xmlUrl);
        yield return www;

        // On a download error the coroutine stops without setting config or invoking callbacks,
        // and artworksLoaded stays true, so later LoadArtworks calls queue callbacks that are not
        // run.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }

        string xmlContent = www.text;
        www.Dispose();
        config = XmlStringSerializer.XmlDeserializeFromString<RALVETODatasConfig>(xmlContent);
        Debug.LogWarning(config.artworks.Count() + " artworks found");

        // Runs callbacks in registration order; a callback calling LoadArtworks again is invoked
        // directly because config is now set, so the list does not change mid-loop.
        foreach(var cb in waitingCallBacks) {
            cb.Invoke();
        }
        waitingCallBacks.Clear();


    }

    /// <param name="_inventoryNumber"></param>
    /// <returns></returns>
    public DBArtwork GetArtwork(string _inventoryNumber)
    {
        // List.Find returns the first artwork whose inventory number matches, or null when none
        // does.
        DBArtwork theArtwork = artworks.Find(a => a.inventoryNr == _inventoryNumber);
        return theArtwork;
    }

    #endregion

    #region Medias

    /// <param name="idArtwork"></param>
    public void LoadArtworkMedias(uint idArtwork)
    {
       

    }

    #endregion


    /// <param name="spaceName"></param>
    /// <returns></returns>
    public List<DBArtwork> GetArtworksInSpace(string spaceName)
    {
        var filteredArtWorks = artworks.Where(a => a.space == spaceName).ToList();

        return filteredArtWorks;
    }

}
