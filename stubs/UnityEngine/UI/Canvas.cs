// Stands in for the Unity engine: UnityEngine.Canvas (the root of a UI; nothing is drawn here, so its scale stays 1).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
