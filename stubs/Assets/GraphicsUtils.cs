// Stands in for the Post Processing Stack asset: UnityEngine.PostProcessing.GraphicsUtils.Destroy (a player build destroys with Object.Destroy).
namespace UnityEngine.PostProcessing
{
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Object.Destroy(obj);
        }
    }
}
