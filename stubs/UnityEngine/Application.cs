// Stand-in for UnityEngine.Application and RuntimePlatform (Unity 4): the editor's paths and platform, the log callback.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        NaCl = 12,
        LinuxPlayer = 13,
        FlashPlayer = 15,
        MetroPlayerX86 = 18,
        MetroPlayerX64 = 19,
        MetroPlayerARM = 20,
        WP8Player = 21,
        BB10Player = 22
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback _logCallback;
        internal static RuntimePlatform _platform = RuntimePlatform.WindowsEditor;

        public static void RegisterLogCallback(LogCallback handler)
        {
            _logCallback = handler;
        }

        public static string dataPath { get { return Host.repoRoot.Replace('\\', '/') + "/003_FactorySample/Assets"; } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Host.repoRoot.Replace('\\', '/') + "/003_FactorySample/Persistent";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed at true here, as is isPlaying, unlike Unity, which reports the actual run mode.
        /// </summary>
        public static bool isEditor { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return _platform; } }
        public static string loadedLevelName { get { return ""; } }

        public static void Quit()
        {
            // Unity ignores Quit in the editor; here it sets Host.quitRequested.
            Host.quitRequested = true;
        }
    }
}
