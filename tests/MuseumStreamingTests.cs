/*
 * Test the Museum scene's streaming of high-resolution textures and lightmaps. The scene copies
 * the high texture bundles from streamingAssets to persistentDataPath and swaps them into the
 * artwork materials. It loads them when the map camera comes near or when the island viewer forces
 * them, and the low textures come back when high textures are disabled. The lightmap tests replace
 * the scene's lightmaps with 1024-wide far and near maps, from files or from bundles. They check
 * that the near maps come from a cache on reload and that a level change mid-load keeps the old
 * maps.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Texture streaming and lightmap swapping in the player's Museum scene.
    public class MuseumStreamingTests
    {
        /// <summary>
        /// {0} is the artwork's last digit and {1} the material property. For example, Get(3,
        /// "_BumpMap") asks for the normal map of Artwork_INV-0003.
        /// </summary>
        const string Texture = "call Artwork_INV-000{0}/Mesh/MeshRenderer.material.GetTexture {1}";
        /// <summary>
        /// The folder the high texture bundles are copied into.
        /// </summary>
        static readonly string TexturesHigh = Path.Combine(Application.persistentDataPath, "android/ExternalDatas/TexturesHigh");

        static string Get(int artwork, string property = "_MainTex") { return string.Format(Texture, artwork, property); }

        /// <summary>
        /// Deletes the copied bundles before starting the scene, so each test sees the copy happen
        /// again.
        /// </summary>
        static string[] Museum(params string[] commands)
        {
            Host.Reset();
            if (Directory.Exists(TexturesHigh))
            {
                Directory.Delete(TexturesHigh, true);
            }
            return Play.Ask("Museum", commands);
        }

        [Fact]
        public void HighTexturesAreCopiedThenSwappedInWhenTheMapCameraComesNearOrTheIslandViewerForcesThem()
        {
            // The scroll wheel and the Vertical axis bring the map camera near INV-0001, which
            // switches to its high texture while INV-0002 stays low. Attaching the island viewer
            // then forces INV-0002 high.
            string[] v = Museum("frames 100", Get(1), "axis \"Mouse ScrollWheel\" 1", "frames 40", "axis \"Mouse ScrollWheel\" 0",
                "axis Vertical 1", "frames 140", "axis Vertical 0", "frames 30", Get(1), Get(2),
                "set IslandViewer/IslandViewer.island @IslandPeintures", "frames 60", Get(2));
            Assert.Equal(new[] { "INV-0001_low", "INV-0001_high", "INV-0002_low", "INV-0002_high" }, v.Select(t => t.Replace(" (UnityEngine.Texture2D)", "")));
            string source = Path.Combine(Application.streamingAssetsPath, "android/ExternalDatas/TexturesHigh");
            // Each of the five bundles is expected in the copy folder with exactly the same bytes
            // as its source.
            foreach (string file in new[] { "INV-0001", "INV-0002", "INV-0003", "INV-0003_normal", "INV-0004" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(source, file + "_high.unity3d")), File.ReadAllBytes(Path.Combine(TexturesHigh, file + "_high.unity3d")));
            }
        }

        [Fact]
        public void EachLowTextureComesBackInItsOwnPropertyWhenHighTexturesAreDisabled()
        {
            string[] v = Museum("frames 100", "set IslandViewer/IslandViewer.island @IslandPeintures", "frames 100", Get(3), Get(3, "_BumpMap"),
                "set Artwork_INV-0003/Mesh/StreamHighTexture.highTextureEnabled false", "frames 2", Get(3), Get(3, "_BumpMap"));
            // Disabling high textures puts each low texture back into its own property: the main
            // texture in _MainTex and the normal map in _BumpMap.
            Assert.Equal(new[] { "INV-0003_high", "INV-0003_normal_high", "INV-0003_low", "INV-0003_normal_low" }, v.Select(t => t.Replace(" (UnityEngine.Texture2D)", "")));
        }

        [Fact]
        public void AHighTextureArrivingBeforeTheOneListedAheadOfItIsSwappedInToo()
        {
            Host.Reset();
            if (Directory.Exists(TexturesHigh))
            {
                Directory.Delete(TexturesHigh, true);
            }
            Play.Load("Museum", "frames 100");
            // The normal map's bundle already loaded (as by another artwork sharing it): it comes back at once, before the main texture's
            Landenor.Helpers.AssetBundlesManager.Instance.Load("file://" + Path.Combine(TexturesHigh, "INV-0003_normal_high.unity3d"), (url, bundle) => { });
            Host.Frames(5);
            Play.Execute("set Artwork_INV-0003/Mesh/StreamHighTexture.highTextureEnabled true", "frames 10");
            Material material = Host.objects.Single(o => o.name == "Artwork_INV-0003").transform.Find("Mesh").renderer.material;
            // Both properties end up with their high textures, even though the second bundle
            // arrived first.
            Assert.Equal(new[] { "INV-0003_high", "INV-0003_normal_high" }, new[] { material.GetTexture("_MainTex").name, material.GetTexture("_BumpMap").name });
        }

        [Fact]
        public void CopierSkipsAFileItCannotReadAndCopiesTheNextOnes()
        {
            string missing = Path.Combine(TexturesHigh, "Missing_high.unity3d");
            // The copy is asked for from a source path that does not exist. The five listed
            // bundles must still be copied, and no file is written for the failed one.
            Museum("call StreamingManager/StreamingManager.CopyToApplicationPath file:///nowhere/Missing_high.unity3d " + missing + " null", "frames 100");
            Assert.False(File.Exists(missing));
            Assert.Equal(5, Directory.GetFiles(TexturesHigh).Length);
        }

        /// <summary>
        /// Loads the Museum scene with Level1 as the current level, then runs the test's commands.
        /// </summary>
        static void Lightmaps(params string[] commands)
        {
            Play.Load("Museum", "frames 3", "set Panels/Map3D/UIPanel3DMap.levelName.val Level1");
            Play.Execute(commands);
        }

        static bool High(LightmapData[] lightmaps)
        {
            // True when every lightmap's far and near textures are 1024 wide. An empty array also
            // counts as true.
            return lightmaps.All(l => l.lightmapFar != null && l.lightmapFar.width == 1024 && l.lightmapNear != null && l.lightmapNear.width == 1024);
        }

        [Fact]
        public void LightmapsAreReplacedByTheirHighResolutionFilesAndTheNearOnesCachedForTheLevel()
        {
            Lightmaps();
            LightmapData[] scene = LightmapSettings.lightmaps;
            // Play.Until keeps the scene running until the swap has replaced every lightmap. The
            // mode is then expected to be Dual.
            Play.Execute("call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess");
            Play.Until(() => High(LightmapSettings.lightmaps));
            Assert.Equal(LightmapsMode.Dual, LightmapSettings.lightmapsMode);
            // The level loaded again: its own lightmaps, the near ones taken from the cache
            LightmapSettings.lightmaps = scene;
            // Before the second swap, the near-map download requests are counted. After the
            // lightmaps are restored and the swap is run again, the count stays the same, because
            // the near maps come from the level's cache.
            int asked = Host.log.Count(l => l.Contains("ASK DOWNLOAD OF NEAR"));
            Play.Execute("call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess");
            Play.Until(() => High(LightmapSettings.lightmaps));
            Assert.Equal(asked, Host.log.Count(l => l.Contains("ASK DOWNLOAD OF NEAR")));
        }

        [Fact]
        public void LightmapBundlesReplaceFarAndNearMaps()
        {
            // With the extension set to ASSETBUNDLE, the far and near maps come from bundles and
            // not from image files.
            Lightmaps("set Lightmaps/SwapLightmapsStreamingRALVETO.extension ASSETBUNDLE", "call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess");
            Play.Until(() => High(LightmapSettings.lightmaps));
        }

        [Fact]
        public void LightmapBundlesComeBackWhenTheLevelIsLoadedAgainAndForAnotherLevelWithTheSameLightmaps()
        {
            Lightmaps("set Lightmaps/SwapLightmapsStreamingRALVETO.extension ASSETBUNDLE");
            LightmapData[] scene = LightmapSettings.lightmaps;
            Play.Execute("call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess");
            Play.Until(() => High(LightmapSettings.lightmaps));
            // The level loaded again: the near maps from the cache
            LightmapSettings.lightmaps = scene;
            Play.Execute("call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess");
            Play.Until(() => High(LightmapSettings.lightmaps));
            // Switching to Level2 and swapping again is expected to reach the high maps too, since
            // Level2 uses the same lightmaps.
            LightmapSettings.lightmaps = scene;
            Play.Execute("set Panels/Map3D/UIPanel3DMap.levelName.val Level2", "call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess");
            Play.Until(() => High(LightmapSettings.lightmaps));
        }

        [Fact]
        public void ALevelChangeDuringTheLoadKeepsTheOldLightmaps()
        {
            Lightmaps("set Lightmaps/SwapLightmapsStreamingRALVETO.extension ASSETBUNDLE", "call Lightmaps/SwapLightmapsStreamingRALVETO.StartProcess",
                "set Panels/Map3D/UIPanel3DMap.levelName.val Level2");
            // The loader logs the level mismatch at least twice. The test then waits 20 more
            // frames before checking that the scene's own lightmaps are still in place.
            Play.Until(() => Host.log.Count(l => l.Contains("Lm Level doesnt match currentLevel Level2 != Level1")) >= 2);
            Host.Frames(20);
            Assert.Equal(new[] { "LightmapFar-0", "LightmapNear-0", "LightmapFar-1", "LightmapNear-1" },
                LightmapSettings.lightmaps.SelectMany(l => new[] { l.lightmapFar.name, l.lightmapNear.name }));
        }
    }
}
