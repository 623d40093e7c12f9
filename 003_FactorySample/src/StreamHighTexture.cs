/*
 * Swaps textures on this object's renderer between the originals and high-resolution versions held
 * in asset bundles. Start records the original textures and asks StreamingManager to copy each
 * bundle from StreamingAssets to persistent data; the copy callback then marks that file ready.
 * High quality turns on when the 3D map camera comes within range, at most once per throttle
 * period across all instances, or when highTextureEnabled is set from outside. Update then loads
 * the ready bundles and applies all high textures once every file has loaded, and turning the flag
 * off puts the originals back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class StreamHighTexture : MonoBehaviour
{
	/// <summary>
	/// Entry i names the bundle file that supplies the texture called textureNames[i].
	/// </summary>
	public List<string> 		fileNames = new List<string>();

	public string	platformDirectoryName = "ios/";
	
	public string 	mainDirectoryStreamingAssetsDirectory = "ExternalDatas/TexturesHigh/";
	
	public string	suffix = "_high";
	
	public string	extension = ".unity3d";
	/// <summary>
	/// Static, so one timestamp throttles the proximity switch-on for every instance. With 0.1 s,
	/// at most one object turns on per tenth of a second.
	/// </summary>
	public static float lastStreamTime = 0;
	public static float maxStreamPeriod = 0.1f;
	/// <summary>
	/// textureNames, texturePropNames and textureMaterials are read together by the same index.
	/// </summary>
	public List<string>					textureNames = new List<string>();
	public List<string>					texturePropNames = new List<string>();
	public List<Material> 				textureMaterials= new List<Material>();
	public float 						minDistanceToDownload = 10;
	public bool 						highTextureEnabled = false;

	protected List<Texture> 			lowQualTextures = new List<Texture>();
	protected List<Texture>				highQualTextures= new List<Texture>();
    /// <summary>
    /// Loops over renderer slots stop at this count, taken in Start.
    /// </summary>
    protected int                       nbSharedMaterialsAtStart;
    enum LoadingState { NotReadyToBeLoaded, ReadyToBeLoaded, Loading, Loaded }
    private Dictionary<string, string> _fileUrlByTextureName = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by the full persistent-data path of each bundle.
    /// </summary>
    private Dictionary<string, LoadingState> _fileLoadingState = new Dictionary<string, LoadingState>();

    private bool _highTextureApplied = false;
    
    void Start ()
    {
        nbSharedMaterialsAtStart = renderer.sharedMaterials.Count();

        int countMaterials = texturePropNames.Count;
        // The inspector value is replaced here, so every URL below uses the android/ directory.
        platformDirectoryName = "android/";
        // Padding with nulls makes index i of both lists line up with textureNames[i] before any
        // entry is filled.
        lowQualTextures.AddRange(new Texture[textureNames.Count]);
        highQualTextures.AddRange(new Texture[textureNames.Count]);
        for (int i = 0; i < textureNames.Count; i++)
        {
            string textureName = textureNames[i];
            for (int j = 0; j < nbSharedMaterialsAtStart; j++)
            {
                // A slot matches either by its instance name, which Unity suffixes with "
                // (Instance)", or by its shared material name. The first match supplies the
                // original texture.
                if (renderer.materials[j].name == textureMaterials[i].name + " (Instance)" || renderer.sharedMaterials[j].name == textureMaterials[i].name)
                {
                    string propName = texturePropNames[i];
                    var texture = renderer.materials[j].GetTexture(propName);

                    lowQualTextures[i] = texture;
                    break;
                }
            }
        }

        foreach (var fileName in fileNames)
        {
            // Example: file "wall" gives android/ExternalDatas/TexturesHigh/wall_high.unity3d,
            // resolved against StreamingAssets as the source and persistent data as the target.
            string urlFile           = platformDirectoryName + mainDirectoryStreamingAssetsDirectory + fileName + suffix + extension;
            string urlFileSourceFull = Landenor.Helpers.Resources.GetWWWFileResourceLocation(urlFile, Landenor.Helpers.Resources.Location.StreamingAssets);
            string urlFileTargetFull = System.IO.Path.Combine(Application.persistentDataPath, urlFile);
            if (_fileLoadingState == null) { _fileLoadingState = new Dictionary<string, LoadingState>(); }
            // A duplicate file name makes Dictionary.Add throw, and so do two files mapped to the
            // same texture name.
            _fileLoadingState.Add(urlFileTargetFull, LoadingState.NotReadyToBeLoaded);
            _fileUrlByTextureName.Add(textureNames[fileNames.IndexOf(fileName)], urlFileTargetFull);
            StreamingManager.Instance.CopyToApplicationPath(urlFileSourceFull, urlFileTargetFull, onFileReadyToBeLoaded);
        }
    }

    /// <summary>
    /// Only files this instance registered move to ReadyToBeLoaded. The source URL is not used.
    /// </summary>
    void onFileReadyToBeLoaded(string exUrl, string newUrl)
    {
        if (_fileLoadingState.ContainsKey(newUrl))
        {
            _fileLoadingState[newUrl] = LoadingState.ReadyToBeLoaded;
        }
    }

    void Update()
    {
        // While high quality is off and not applied, proximity is tested only after the shared
        // throttle period has passed. For example, with the last switch-on at 3.00 s, a frame at
        // 3.05 s ends here, as does any frame out of range.
        if (!highTextureEnabled && !_highTextureApplied)
        {
            if (Time.time - lastStreamTime > maxStreamPeriod)
            {
                Vector3 camPos = Main.Instance.uiPanel3DMap.mainCamera3DMap.transform.position;
                float dist = Vector3.Distance(camPos, transform.position);
                if (dist < minDistanceToDownload)
                {
                    highTextureEnabled = true;
                    lastStreamTime = Time.time;
                }
                else return;
            }
            else return;
        }

        // Acts only when the wanted state differs from the applied one.
        if (highTextureEnabled != _highTextureApplied)
        {
            if (highTextureEnabled)
            {
                // High textures are applied only once the number of Loaded files equals
                // textureNames.Count, so all of them switch together.
                if (_fileLoadingState.Values.Where(ls => ls == LoadingState.Loaded).Count() == textureNames.Count)
                {
                    for (int i = 0; i < textureNames.Count; i++)
                    {
                        ApplyTexture(textureMaterials[i], texturePropNames[i], highQualTextures[i]);
                    }
                    _highTextureApplied = true;
                }
                else
                {
                    var loadableKeyvalues = _fileLoadingState.Where(kvp => kvp.Value == LoadingState.ReadyToBeLoaded).Select(kvp => kvp.Key).ToList();
                    foreach (string key in loadableKeyvalues)
                    {
                        // Each file is marked Loading before its request goes out, so the next
                        // frame does not request the same bundle again.
                        _fileLoadingState[key] = LoadingState.Loading;
                        AskLoad(key);
                    }
                }
            }
            else
            {
                // Switching off restores the textures recorded in Start.
                for (int i = 0; i < textureNames.Count; i++)
                {
                    ApplyTexture(textureMaterials[i], texturePropNames[i], lowQualTextures[i]);
                }
                _highTextureApplied = false;
            }
        }
    }

    /// <summary>
    /// Sets the texture on the first renderer slot whose material matches. It goes through
    /// renderer.materials, so the change stays on this renderer's material instance.
    /// </summary>
    void ApplyTexture(Material material, string propName, Texture texture)
    {
        for (int i = 0; i < nbSharedMaterialsAtStart; i++)
        {
            if (renderer.materials[i].name == material.name + " (Instance)" || renderer.sharedMaterials[i].name == material.name)
            {
                renderer.materials[i].SetTexture(propName, texture);
                return;
            }
        }
    }

    void AskLoad(string urlFile)
    {
        urlFile = "file://" + urlFile;
        Landenor.Helpers.AssetBundlesManager.Instance.Load(urlFile, OnTextureLoaded);
    }

    void OnTextureLoaded(string path, AssetBundle assetBundle)
    {
        // A null bundle is ignored, and its file stays in Loading.
        if (assetBundle == null) { return; }

        Texture2D texture = (Texture2D)assetBundle.mainAsset;
        // The bundle's main asset is matched to a slot by texture name, and the name-to-URL map is
        // used to mark its file Loaded.
        if (texture != null && textureNames.Contains(texture.name))
        {
            int index = textureNames.FindIndex(s => s == texture.name);
            highQualTextures[index] = texture;
            _fileLoadingState[_fileUrlByTextureName[texture.name]] = LoadingState.Loaded;
        }
	}
}
