// Stands in for the Unity engine: Screen, the size of the program's window (full HD).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}
