// Stands in for the Unity UI Extensions asset: UnityEngine.UI.Extensions.UILineRenderer (a graphic drawing a line through its points; nothing is drawn here).
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : Graphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];

        public Vector2[] Points
        {
            get { return m_points; }
            set { m_points = value; }
        }
    }
}
