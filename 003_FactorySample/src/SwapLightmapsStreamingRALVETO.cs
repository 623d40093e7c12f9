/*
 * Runs the same lightmap streaming with its own singleton. It takes the level name from
 * Main.Instance.last3DLevelNameLoaded instead of the loaded level, so the level checks compare
 * against that value.
 */
using UnityEngine;

using Landenor.Helpers.DesignPatterns;

/// <summary>
/// Swap Lightmaps Dual/Single by name
/// </summary> 
public class SwapLightmapsStreamingRALVETO : SwapLightmapsStreaming
{
	public static SwapLightmapsStreamingRALVETO Instance
	{
		get
		{
			return SingletonSceneGameObjectWithComponent<SwapLightmapsStreamingRALVETO>.Instance;
		}
	}

    public static void DestroyInstance()
    {
        SingletonSceneGameObjectWithComponent<SwapLightmapsStreamingRALVETO>.DestroyInstance();
    }
	
	protected override string lastLevelLoadedName
	{
		get
		{
			return Main.Instance.last3DLevelNameLoaded;
		}
	}
}
