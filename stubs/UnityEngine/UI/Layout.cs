// Stands in for the Unity engine: UnityEngine.UI layout (AspectRatioFitter, LayoutRebuilder, LayoutUtility; nothing is laid out here, a rect keeps the size it was given).
namespace UnityEngine.UI
{
    public class AspectRatioFitter : MonoBehaviour
    {
        [SerializeField] private float m_AspectRatio = 1f;

        public float aspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }
    }

    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            return rect.rect.width;
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return rect.rect.height;
        }
    }
}
