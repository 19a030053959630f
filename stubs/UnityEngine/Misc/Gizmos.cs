// Stands in for the Unity engine: Gizmos, the editor's scene-view drawings (editor only: nothing is drawn here).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
