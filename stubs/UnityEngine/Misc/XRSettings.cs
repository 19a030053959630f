// Stands in for the Unity engine: UnityEngine.XR.XRSettings, whether the virtual-reality headset renders (no headset here).
namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
