using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.UI;

namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// Main UI script for MotionVR.
    /// The amplitude slider shows the largest factor, and moving it sets all six factors.
    /// </summary>
    public class MotionVR_UIManager : MonoBehaviour
    {
        [Header("MotionVR - Movement settings")]
        public Slider SliderGlobal;

        MotionVR_SubUIManager[] motionVR_SubUIManagers;
        MotionVR_UI_FactorSettings[] motionVR_UI_FactorSettings;

        Coroutine C_LoadAmplitudePreset;

        void Start()
        {
            motionVR_SubUIManagers = FindObjectsOfType<MotionVR_SubUIManager>();
            motionVR_UI_FactorSettings = FindObjectsOfType<MotionVR_UI_FactorSettings>();
            AssignListeners();
            RefreshFactorSettings();
        }

        void AssignListeners()
        {
            SliderGlobal.value = Mathf.Max(
                MotionVR_Manager.GetCurrentFactors().Factor_Front,
                MotionVR_Manager.GetCurrentFactors().Factor_Rear,
                MotionVR_Manager.GetCurrentFactors().Factor_Left,
                MotionVR_Manager.GetCurrentFactors().Factor_Right,
                MotionVR_Manager.GetCurrentFactors().Factor_Up,
                MotionVR_Manager.GetCurrentFactors().Factor_Down);

            SliderGlobal.onValueChanged.AddListener(delegate (float x)
            {
                MotionVR_Manager.GetCurrentFactors().Factor_Front = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Rear = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Left = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Right = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Up = x;
                MotionVR_Manager.GetCurrentFactors().Factor_Down = x;

                // The sub-panel hands its presets to this panel: its slider follows this one.
                foreach (var item in motionVR_SubUIManagers)
                {
                    item.SliderGlobal.value = x;
                }
                RefreshFactorSettings();
            });
        }

        // The factor sliders only show the factors: nothing else gives them the values.
        void RefreshFactorSettings()
        {
            foreach (var item in motionVR_UI_FactorSettings)
            {
                item.ValuesToInterface(MotionVR_Manager.GetCurrentFactors());
            }
        }

        #region Amplitude Presets

        /// <summary>
        /// Eases the amplitude to the preset, so that a high preset does not jolt the platform.
        /// </summary>
        /// <param name="value"></param>
        public void LoadAmplitudePreset(float value)
        {
            if (C_LoadAmplitudePreset != null)
                StopCoroutine(C_LoadAmplitudePreset);
            C_LoadAmplitudePreset = StartCoroutine(_LoadAmplitudePreset(value));
        }

        IEnumerator _LoadAmplitudePreset(float value)
        {
            float origin = SliderGlobal.value;
            float duration = Mathf.Max(1f, Mathf.Abs(origin - value) * 3f);

            float time = 0;
            while (time < duration)
            {
                time += Time.deltaTime;
                SliderGlobal.value = Mathf.Lerp(origin, value, time / duration);
                yield return new WaitForEndOfFrame();
            }

            C_LoadAmplitudePreset = null;
        }

        #endregion Amplitude Presets
    }
}
