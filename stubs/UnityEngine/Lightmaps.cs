// Stand-in for UnityEngine.LightmapSettings, LightmapData and LightmapsMode (Unity 4): the scene's lightmap textures; nothing is lit.
namespace UnityEngine
{
    public enum LightmapsMode
    {
        Single = 0,
        Dual = 1,
        Directional = 2
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
    }

    public static class LightmapSettings
    {
        static LightmapData[] _lightmaps = new LightmapData[0];

        public static LightmapsMode lightmapsMode { get; set; }

        public static LightmapData[] lightmaps
        {
            get { return (LightmapData[])_lightmaps.Clone(); }
            set { _lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
        }

        internal static void Reset()
        {
            _lightmaps = new LightmapData[0];
            lightmapsMode = LightmapsMode.Single;
        }
    }
}
