// Stand-in for UnityEngine.Screen (Unity 4): the screen size in pixels, set by the host.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
    }
}
