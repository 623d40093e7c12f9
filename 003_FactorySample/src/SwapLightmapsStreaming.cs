/*
 * Replaces the scene's lightmaps with higher-resolution copies fetched from outside the build.
 * StartProcess reads LightmapSettings.lightmaps and builds a URI for each entry from
 * directoryPath, the lightmap's name, suffix and the extension. It then either reuses a texture
 * from the static caches or requests it through WWWLoaderManager or AssetBundlesManager, depending
 * on modeLoading. Index dictionaries map each URI back to its slot in _lightmaparray, and level
 * dictionaries record which level asked for it. Each download callback caches the texture, writes
 * it into its slot and assigns the array back to LightmapSettings.
 */
using UnityEngine;
using System.Collections.Generic;

using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

/// <summary>
/// Swap Lightmaps Dual/Single by name
/// </summary> 
public class SwapLightmapsStreaming : MonoBehaviour
{	
	public enum MODELIGHTMAPS
	{
	 SINGLE,
	 DUAL
	}
	
	public enum textureExtension{	EXR,
									PNG,
									TGA,
									JPG,
									PSD,
									ASSETBUNDLE
								}
								
	/// <summary>
	/// Reading this also sets modeLoading: ASSETBUNDLE selects bundle loading, and every other
	/// value selects texture files. StartProcess reads it in each loop pass before switching on
	/// modeLoading, so extension decides the loading method.
	/// </summary>
	private string extensionString 
	{ 
		get{
			switch (extension)
			{
			case textureExtension.EXR : modeLoading = ModeLoading.TEXTURE_FILE; return "exr";
			case textureExtension.PNG : modeLoading = ModeLoading.TEXTURE_FILE; return "png";
			case textureExtension.TGA : modeLoading = ModeLoading.TEXTURE_FILE; return "tga";
			case textureExtension.JPG : modeLoading = ModeLoading.TEXTURE_FILE; return "jpg";
			case textureExtension.PSD : modeLoading = ModeLoading.TEXTURE_FILE; return "psd";
			case textureExtension.ASSETBUNDLE : modeLoading = ModeLoading.ASSETBUNDLE; return "unity3d";
			default : modeLoading = ModeLoading.TEXTURE_FILE; return "png";
			}
		}
	}
	
	public static SwapLightmapsStreaming Instance
	{
		get
		{
			return SingletonSceneGameObjectWithComponent<SwapLightmapsStreaming>.Instance;
		}
	}

	public static void DestroyInstance()
	{
		SingletonSceneGameObjectWithComponent<SwapLightmapsStreaming>.DestroyInstance();
	}
		
	public Landenor.Helpers.Resources.Location location;
		
	
	/// <summary>
	/// le chemin par defaut des lightMaps
	/// </summary> 
	public string directoryPath = "../ExternalDatas/";
	
	/// <summary>
	/// Suffix des lightMaps
	/// </summary> 
	public string suffix = "_highRes";
	
	/// <summary>
	/// RGBM ou RGBD suivant extension
	/// </summary> 
	public MODELIGHTMAPS ModeLightMaps = MODELIGHTMAPS.DUAL;
	
	/// <summary>
	/// Extensions possibles pour les lightMaps
	/// </summary> 
	public textureExtension extension = textureExtension.EXR;
	
	/// <summary>
	/// Methodes de chargement depuis ExternalDatas en cours de dev (ASSETBUNDLE, TEXTURE_FILE)
	/// </summary> 
	public enum ModeLoading { ASSETBUNDLE, TEXTURE_FILE }
	/// <summary>
	/// Overwritten by each read of extensionString, so the inspector value does not hold once
	/// StartProcess runs.
	/// </summary>
	public ModeLoading modeLoading = ModeLoading.TEXTURE_FILE;
	
	/// <summary>
	/// Nombre de lightMap à télécharger
	/// </summary> 
	private int _nbLightMapsToDownload = 0;
	/// <summary>
	/// Nombre de lightMap téléchargé
	/// </summary> 
	private int _nbLightMapsDownloaded=0;
	
	/// <summary>
	/// Tableau de lightMap
	/// </summary> 
	private LightmapData[] _lightmaparray;
	
    // key --> the absolute uri of downloaded lightmaps, value --> the index in _lightmaparray
	private Dictionary<string, int> downloadedLightmapsIndex = new Dictionary<string, int>();
	/// <summary>
	/// Same URI to slot mapping for near lightmaps, filled only in DUAL mode.
	/// </summary>
	private Dictionary<string, int> downloadedLightmapsNearIndex = new Dictionary<string, int>();
	
	/// <summary>
	/// Static, so cached textures outlive an instance. StartProcess clears the far cache on every
	/// call, while the near cache is kept.
	/// </summary>
	private static Dictionary<string, Texture2D> downloadedLigthmaps = new Dictionary<string, Texture2D>();
	private static Dictionary<string, Texture2D> downloadedLigthmapsNear = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Record the level name that requested each URI. Bundle callbacks drop a result whose recorded
	/// level differs from the current one.
	/// </summary>
	private static Dictionary<string, string> ligthmapsInLevel = new Dictionary<string, string>();
	private static Dictionary<string, string> ligthmapsNearInLevel = new Dictionary<string, string>();
	
									
	/// <summary>
	/// Virtual so a subclass can choose the level name source; a null value makes StartProcess do
	/// nothing.
	/// </summary>
	protected virtual string lastLevelLoadedName
	{
		get
		{
			return Application.loadedLevelName;
		}
	}
									
	void Start()
	{														
		StartProcess();								
	}
	
	public void StartProcess()
	{		
		if (lastLevelLoadedName == null)
		{
			return;
		}
		
		downloadedLigthmaps.Clear();
		_lightmaparray = LightmapSettings.lightmaps;		
		
		// Choose Single or Dual Mode
		if (ModeLightMaps == MODELIGHTMAPS.SINGLE)
		{
			LightmapSettings.lightmapsMode = LightmapsMode.Single;
		}
		else
		{
			LightmapSettings.lightmapsMode = LightmapsMode.Dual;
		}		
		
		// One expected download per slot. Only far lightmaps are counted, so near arrivals do not
		// take part in the completion check.
		_nbLightMapsToDownload =  _lightmaparray.Length;
		_nbLightMapsDownloaded = 0;
		bool allLightmapsAlreadyDownloaded = false;
		for ( var i = 0; i < _lightmaparray.Length; i++){						
			// LightMapFar								
			string textureRelativeUri = directoryPath + _lightmaparray[i].lightmapFar.name + suffix + "." + extensionString;
			string textureAbsoluteUri = Landenor.Helpers.Resources.GetWWWFileResourceLocation(textureRelativeUri, location);
            // Any bundle already held for this URI is unloaded before reloading; far unloads pass
            // true, near ones false.
            AssetBundlesManager.Instance.Unload(textureAbsoluteUri, true);
			
			if (downloadedLigthmaps.ContainsKey(textureAbsoluteUri))
			{
				Texture2D ligthmapTexture = downloadedLigthmaps[textureAbsoluteUri];
	            // A cached far texture fills both far and near of the slot; in DUAL mode the near
	            // step below may replace the near one.
	            _lightmaparray[i] = new LightmapData() 
									{ 
										lightmapFar = ligthmapTexture,
                                        lightmapNear = ligthmapTexture
									};
				allLightmapsAlreadyDownloaded = true;
				_nbLightMapsDownloaded++;
			}			
			else
			{
				switch (modeLoading)
	            {
					case ModeLoading.TEXTURE_FILE : WWWLoaderManager.Instance.Load(textureAbsoluteUri, OnLightmapTextureHighResDownloaded);	break;
					case ModeLoading.ASSETBUNDLE : AssetBundlesManager.Instance.Load(textureAbsoluteUri, OnLightmapAssetBundleDownloaded); break;
	            }
			}
			
			// The first index recorded for a URI is kept, even across later StartProcess calls. A
			// later slot with the same lightmap name maps to that earlier index.
			if (!downloadedLightmapsIndex.ContainsKey(textureAbsoluteUri))
			{
				downloadedLightmapsIndex.Add(textureAbsoluteUri, i);
			}
			
			// Overwritten on each call, so the latest level name wins.
			ligthmapsInLevel[textureAbsoluteUri] = lastLevelLoadedName;			
			
			// LightMapNear
			if (ModeLightMaps == MODELIGHTMAPS.DUAL)
			{								
				
				string textureNearRelativeUri = directoryPath + _lightmaparray[i].lightmapNear.name + suffix + "." + extensionString;
				string textureNearAbsoluteUri = Landenor.Helpers.Resources.GetWWWFileResourceLocation(textureNearRelativeUri, location);
                AssetBundlesManager.Instance.Unload(textureNearAbsoluteUri, false);
				
				if (downloadedLigthmapsNear.ContainsKey(textureNearAbsoluteUri))
				{
					Texture2D ligthmapTextureNear = downloadedLigthmapsNear[textureNearAbsoluteUri];
		            // Keeps the far texture already in the slot and sets only near.
		            _lightmaparray[i] = new LightmapData() 
										{ 
											lightmapFar = _lightmaparray[i].lightmapFar,
                                            lightmapNear = ligthmapTextureNear
										};
					allLightmapsAlreadyDownloaded = true;
				}			
				else
				{
					Debug.LogWarning("ASK DOWNLOAD OF NEAR LMs  "+ textureNearAbsoluteUri);
					
					switch (modeLoading)
		            {
						case ModeLoading.TEXTURE_FILE : WWWLoaderManager.Instance.Load(textureNearAbsoluteUri, OnLightmapTextureHighResDownloaded);	break;
						case ModeLoading.ASSETBUNDLE : AssetBundlesManager.Instance.Load(textureNearAbsoluteUri, OnLightmapNearAssetBundleDownloaded); break;
		            }
				}
				
				if (!downloadedLightmapsNearIndex.ContainsKey(textureNearAbsoluteUri))
				{
					downloadedLightmapsNearIndex.Add(textureNearAbsoluteUri, i);
				}			
				
				ligthmapsNearInLevel[textureNearAbsoluteUri] = lastLevelLoadedName;								
			}
		}
		
		// Si aucun LM n'a besoin d'etre download
		if (allLightmapsAlreadyDownloaded && _nbLightMapsDownloaded == _nbLightMapsToDownload)
		{	
			LightmapSettings.lightmaps = _lightmaparray;
		}
	}
	
	
	/// <summary>
	/// Far bundle callback. It ignores a null bundle, a null main asset, an unknown URI or a result
	/// for another level, then caches the texture and updates the slot. Settings are assigned only
	/// once the far count reaches the total.
	/// </summary>
	private void OnLightmapAssetBundleDownloaded(string s, AssetBundle assetBundle)
	{
		if (assetBundle == null)
		{
			return;
		}
		
		if (assetBundle.mainAsset == null)
		{
			return;
		}		
		
		if (!downloadedLightmapsIndex.ContainsKey(s))
		{
			return;
		}		
			
		int id = downloadedLightmapsIndex[s];		
		string currentLevel = lastLevelLoadedName;
		
		if (!ligthmapsInLevel.ContainsKey(s))
		{
			Debug.LogWarning(string.Format("Lm doesnt exist in dictionary {0}", currentLevel));								
			return;	
		}
		
		if (!currentLevel.Equals(ligthmapsInLevel[s]))
		{
			Debug.LogWarning(string.Format("Lm Level doesnt match currentLevel {0} != {1}", currentLevel, ligthmapsInLevel[s])); 			
			return;
		}
		
		LightmapData ld = new LightmapData();
		// The cast throws if the main asset is not a Texture2D.
		Texture2D texture = (Texture2D)assetBundle.mainAsset;
		
        // Cache it
		lock (downloadedLigthmaps)
		{
			// Add throws if this URI is already in the cache.
			downloadedLigthmaps.Add(s, texture);
		}
		
		if (texture != null)
		{
			ld.lightmapFar = texture;
			ld.lightmapNear = _lightmaparray[id].lightmapNear;
			lock (_lightmaparray)
			{
				_lightmaparray[id] = ld;
			}
		}
		
		_nbLightMapsDownloaded++;
		
		ld = null;
		
		if (_nbLightMapsDownloaded == _nbLightMapsToDownload)
		{			
			LightmapSettings.lightmaps = _lightmaparray;
		}
	}
	
	/// <summary>
	/// Near bundle variant with the same checks. It writes only lightmapNear and assigns settings
	/// on every arrival without counting.
	/// </summary>
	private void OnLightmapNearAssetBundleDownloaded(string s, AssetBundle assetBundle)
	{
		Debug.LogWarning("OnLightmapNearAssetBundleDownloaded "+ s);
		
		if (assetBundle == null)
		{
			return;
		}
		
		if (assetBundle.mainAsset == null)
		{
			return;
		}		
		
		if (!downloadedLightmapsNearIndex.ContainsKey(s))
		{
			return;
		}		
			
		int id = downloadedLightmapsNearIndex[s];		
		string currentLevel = lastLevelLoadedName;
		
		if (!ligthmapsNearInLevel.ContainsKey(s))
		{
			Debug.LogWarning(string.Format("Lm doesnt exist in dictionary {0}", currentLevel));								
			return;	
		}
		
		if (!currentLevel.Equals(ligthmapsNearInLevel[s]))
		{
			Debug.LogWarning(string.Format("Lm Level doesnt match currentLevel {0} != {1}", currentLevel, ligthmapsNearInLevel[s])); 			
			return;
		}
		
		LightmapData ld = new LightmapData();
		Texture2D texture = (Texture2D)assetBundle.mainAsset;
		
        // Cache it
		lock (downloadedLigthmapsNear)
		{
			downloadedLigthmapsNear.Add(s, texture);
		}
		
		if (texture != null)
		{
			ld.lightmapFar = _lightmaparray[id].lightmapFar;
			ld.lightmapNear = texture;
			lock (_lightmaparray)
			{
				_lightmaparray[id] = ld;
			}
		}
		
		ld = null;		
		LightmapSettings.lightmaps = _lightmaparray;
	}

    /// <summary>
    /// Shared WWW callback for far and near files. The request URL picks the index dictionary and
    /// cache, with near chosen when the URL is in both. The slot is rebuilt keeping its other
    /// texture, and settings are reassigned on each arrival. No level check is made here.
    /// </summary>
    private void OnLightmapTextureHighResDownloaded(WWWLoader wwwLoader)
    {        
        bool near = downloadedLightmapsNearIndex.ContainsKey(wwwLoader.www.url);
        if (!near && !downloadedLightmapsIndex.ContainsKey(wwwLoader.www.url))
		{			
			return;
		}
					
		int id = near ? downloadedLightmapsNearIndex[wwwLoader.www.url] : downloadedLightmapsIndex[wwwLoader.www.url];
		LightmapData[] lmArray = _lightmaparray;	
		LightmapData ld = new LightmapData();                
		Texture2D texture = wwwLoader.www.texture;				
		(near ? downloadedLigthmapsNear : downloadedLigthmaps).Add(wwwLoader.www.url, texture);
		
		ld.lightmapFar = near ? lmArray[id].lightmapFar : texture;
		ld.lightmapNear = near ? texture : lmArray[id].lightmapNear;
		lmArray[id] = ld;
        ld = null;				
		LightmapSettings.lightmaps = lmArray;
	}	
}
