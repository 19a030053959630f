// Stands in for the Unity engine: ColorUtility, colours as HTML hex strings.
namespace UnityEngine
{
    public static class ColorUtility
    {
        // "RRGGBB": each channel clamped to [0, 1], scaled to 0-255 and rounded, in upper-case hex.
        public static string ToHtmlStringRGB(Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        private static byte ToByte(float channel)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
        }
    }
}
