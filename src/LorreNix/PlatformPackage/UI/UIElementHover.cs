/*
 * Tracks whether the pointer is over this UI element, setting isHovered on Unity's pointer enter
 * and exit events for other scripts to poll.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorreNix.PlatformPackage.UI 
{
    public class UIElementHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public bool isHovered = false;

        public void OnPointerEnter(PointerEventData eventData)
        {
            isHovered = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isHovered = false;
        }
    }
}
