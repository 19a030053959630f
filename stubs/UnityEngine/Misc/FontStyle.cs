// Stands in for the Unity engine: FontStyle, the style of a UI text's font.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}
