/*
 * Keeps this RectTransform turned 90 degrees about z, sized with its parent's width and height
 * swapped so the rotated rect covers the parent. References are resolved lazily in both Start and
 * Update. The layout is applied only once a parent RectTransform, this object's RectTransform and
 * an ancestor Canvas have all been found.
 */
using UnityEngine;

namespace LorreNix.MovingPanel
{
    [ExecuteInEditMode]
    public class MP_ButtonTextFitter : MonoBehaviour
    {
        private Canvas parent_canvas = null;
        private RectTransform parent_rectTransform = null;
        private RectTransform rectTransform = null;

        /// <summary>
        /// Walks upward recursively from the given transform, itself included, and returns the
        /// first Canvas found, or null past the root.
        /// </summary>
        private Canvas GetCanvasInParents(Transform parent)
        {
            if (parent == null)
            {
                return null;
            }

            Canvas canv = parent.GetComponent<Canvas>();

            if (canv != null)
            {
                return canv;
            }
            else
            {
                return GetCanvasInParents(parent.parent);
            }
        }

        private void Start()
        {
            if (parent_rectTransform == null && this.transform.parent != null)
            {
                parent_rectTransform = this.transform.parent.GetComponent<RectTransform>();
            }

            if (rectTransform == null)
            {
                rectTransform = this.GetComponent<RectTransform>();
            }

            if (parent_canvas == null)
            {
                parent_canvas = GetCanvasInParents(this.transform);
            }
        }

        private void Update()
        {
            // Each lookup is retried every frame while its reference is still null.
            if (parent_rectTransform == null && this.transform.parent != null)
            {
                parent_rectTransform = this.transform.parent.GetComponent<RectTransform>();
            }

            if (rectTransform == null)
            {
                rectTransform = this.GetComponent<RectTransform>();
            }

            if (parent_canvas == null)
            {
                parent_canvas = GetCanvasInParents(this.transform);
            }

            if (parent_canvas && parent_rectTransform && rectTransform)
            {
                // The rotation is set every frame, overwriting any other rotation on this rect.
                rectTransform.localEulerAngles = Vector3.forward * 90;
                // Example: a 40x200 parent gives 200x40, at any scaleFactor (both rects are in canvas units).
                rectTransform.sizeDelta = new Vector2(parent_rectTransform.rect.height, parent_rectTransform.rect.width);
            }
        }
    }
}
