/*
 * Copies six directional factors from a MotionVR_Factors into their sliders, one way only, from
 * data to UI. The Global and Vertical sliders are not touched by it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage.MotionVR
{
    public class MotionVR_UI_FactorSettings : MonoBehaviour
    {
        #region Variables

        // Attenuation horizontal
        public Slider Slider_Factor_Global;
        public Slider Slider_Factor_Vertical;
        [Space(10)]
        public Slider Slider_Factor_Front;
        public Slider Slider_Factor_Rear;
        public Slider Slider_Factor_Left;
        public Slider Slider_Factor_Right;
        [Space(10)]
        public Slider Slider_Factor_Up;
        public Slider Slider_Factor_Down;

        #endregion

        #region ValuesToInterface

        /// <summary>
        /// normalizedValue places each factor within the slider's own min–max range, clamped to
        /// 0..1. On a 0..2 slider, a factor of 0.5 shows as 1.
        /// </summary>
        public void ValuesToInterface(MotionVR_Factors motionVR_Factors)
        {
            Slider_Factor_Front.normalizedValue = motionVR_Factors.factor_Front;
            Slider_Factor_Rear.normalizedValue = motionVR_Factors.factor_Rear;
            Slider_Factor_Left.normalizedValue = motionVR_Factors.factor_Left;
            Slider_Factor_Right.normalizedValue = motionVR_Factors.factor_Right;

            Slider_Factor_Up.normalizedValue = motionVR_Factors.factor_Up;
            Slider_Factor_Down.normalizedValue = motionVR_Factors.factor_Down;
        }

        #endregion
    }
}
