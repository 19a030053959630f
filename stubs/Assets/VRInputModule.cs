// Stands in for the Unity UI Extensions asset: UnityEngine.UI.Extensions.VRInputModule (the VR cursor's input module: pointer enter, exit and click on a UI object).
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class VRInputModule : MonoBehaviour
    {
        public static Vector3 cursorPosition;

        /// <summary>
        /// A click on the object: its IPointerClickHandler components (a Button invokes onClick, a
        /// Toggle flips).
        /// </summary>
        public static void PointerSubmit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        public static void PointerExit(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        }

        public static void PointerEnter(GameObject obj)
        {
            ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }
    }
}
