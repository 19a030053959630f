using UnityEngine;

namespace LorreNix.PlatformPackage.UI
{
    /// <summary>
    /// Shows or hides the StaticVR and MotionVR sub-panels.
    /// </summary>
    public class SubPlatformPanel_UIManager : MonoBehaviour
    {
        public static SubPlatformPanel_UIManager instance = null;

        public GameObject StaticVRSubPanel;
        public GameObject MotionVRSubPanel;

        void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
            }
        }

        public void ToggleStaticVRSubPanel(bool value)
        {
            StaticVRSubPanel.SetActive(value);
        }

        public void ToggleMotionVRSubPanel(bool value)
        {
            MotionVRSubPanel.SetActive(value);
        }
    }
}
