/*
 * Drives one global amplitude slider that writes the same value into all six directional factors
 * on the MotionVR manager. It also mirrors that value to every MotionVR_UIManager found at Start
 * and shows it as a percentage. Presets are eased in over time rather than applied at once.
 * Visibility is forwarded to SubPlatformPanel_UIManager, which must have an instance before Start
 * or any isVisible assignment.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.MotionVR;

/// <summary>
/// This script is attached to the GeneralPanel INSIDE the SubPanel to manage all the settings of it.
/// </summary>

namespace LorreNix.PlatformPackage.UI
{
    public class MotionVR_SubUIManager : MonoBehaviour
    {
        /// <summary>
        /// A value set in the inspector bypasses the setter; Start pushes it to the panel
        /// explicitly.
        /// </summary>
        [SerializeField]
        private bool _isVisible = false;
        public bool isVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                SubPlatformPanel_UIManager.instance.ToggleMotionVRSubPanel(value);
            }
        }

        [Header("MotionVR - Movement settings")]
        public Text TextTitleMovementSettings;
        public Text TextGlobalLabel;
        public Slider SliderGlobal;
        public Text TextGlobalFeedback;
        // Translation
        string translation_global = "Globale";
        string translation_info_settingsTitle = "Paramètres de MotionVR";
        /// <summary>
        /// Filled once in Start, so managers created later are not mirrored or used for presets.
        /// </summary>
        MotionVR_UIManager[] motionVR_UIManagers;

        Coroutine C_LoadAmplitudePreset;

        /// <summary>
        /// AssignListeners sets the slider's starting value before adding the listener, so that
        /// first assignment does not write back into the factors.
        /// </summary>
        void Start()
        {
            if (motionVR_UIManagers == null)
            {
                motionVR_UIManagers = FindObjectsOfType<MotionVR_UIManager>();
            }
            if (motionVR_UIManagers == null)
            {
                motionVR_UIManagers = new MotionVR_UIManager[0];
            }
            Translations();
            ValuesToInterface();
            AssignListeners();
            TextGlobalLabel.text = translation_global;
            TextTitleMovementSettings.text = translation_info_settingsTitle;
            SubPlatformPanel_UIManager.instance.ToggleMotionVRSubPanel(isVisible);

        }

        void Update()
        {
            ValuesToInterface();
        }

        void ValuesToInterface()
        {
            // Example: 0.8 shows as "80%", rounded to a whole number.
            TextGlobalFeedback.text = (SliderGlobal.value * 100).ToString("F0") + "%";
        }

        void AssignListeners()
        {
            // The slider starts at the largest of the six factors. The first move then overwrites
            // all six with one value, so differing per-direction factors are lost.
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

                if (motionVR_UIManagers != null)
                {
                    foreach (var item in motionVR_UIManagers)
                    {
                        item.SliderGlobal.value = x;
                    }
                }
            });
        }

        #region Amplitude Presets

        // comportemental transition when data is loaded in menu
        /// <summary>
        /// Prevent noob spasm when setting high amplitude abrupt preset.
        /// </summary>
        /// <param name="value"></param>
        public void LoadAmplitudePreset(float value)
        {
            // If any UIManager was found, the first one handles the preset; otherwise, any running
            // ease is stopped first so two coroutines don't fight over the slider.
            if (motionVR_UIManagers != null && motionVR_UIManagers.Length > 0)
            {
                motionVR_UIManagers[0].LoadAmplitudePreset(value);
            }
            else
            {
                if (C_LoadAmplitudePreset != null)
                    StopCoroutine(C_LoadAmplitudePreset);
                C_LoadAmplitudePreset = StartCoroutine(_LoadAmplitudePreset(value));
            }
        }

        IEnumerator _LoadAmplitudePreset(float value)
        {
            float origin = SliderGlobal.value;
            // Takes 3 s per unit of change, with at least 1 s. Going from 0.2 to 1 takes 2.4 s,
            // and from 0.5 to 0.6 takes 1 s.
            float duration = Mathf.Max(1f, Mathf.Abs(origin - value) * 3f);

            float time = 0;
            while (time < duration)
            {
                // Time advances before the lerp, so the last step reaches a ratio of at least 1,
                // and the clamped Lerp lands exactly on the target. Each step also fires the
                // slider's listener, updating the factors frame by frame.
                time += Time.deltaTime;
                SliderGlobal.value = Mathf.Lerp(origin, value, time / duration);
                yield return new WaitForEndOfFrame();
            }

            // Cleared so a later call doesn't stop a coroutine that has already finished.
            C_LoadAmplitudePreset = null;
        }

        #endregion Amplitude Presets

        void Translations()
        {
            translation_global = Translation("Amplitude", "Amplitude");
            translation_info_settingsTitle = Translation("MotionVR settings", "Paramètres de MotionVR");
        }

        string Translation(string en, string fr)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                return fr;
            }
            return en;
        }
    }
}
