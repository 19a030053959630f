// Stands in for the Unity engine: Application (paths as in the editor, quitting).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>"&lt;working directory&gt;/Assets", as in the editor.</summary>
        public static string dataPath { get { return Directory.GetCurrentDirectory().Replace('\\', '/') + "/Assets"; } }
        public static string productName { get; set; } = "Ski";

        /// <summary>At the end of the frame every script gets OnApplicationQuit; CancelQuit there keeps the program running.</summary>
        public static void Quit() { World.quitRequested = true; }
        public static void CancelQuit() { World.quitCancelled = true; }
    }
}
