/*
 * Shows a live preview of the plates: each frame it pins three cursors at the left, right and
 * global centers of pressure and sets the panel's aspect ratio from platform size plus gap. A
 * coroutine refreshes the total weight label every half second while the object is active. Texts
 * are chosen from the current localization language, and the Tare button forwards to the manager's
 * input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.IO.Ports;
using LorreNix.PlatformPackage.UI;
using LorreNix.PlatformPackage.StaticVR;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_SubUIManager : MonoBehaviour
    {
        /// <summary>
        /// Setting the value also shows or hides the sub panel through SubPlatformPanel_UIManager.
        /// </summary>
        public bool isVisible { get { return _isVisible; } set { _isVisible = value; SubPlatformPanel_UIManager.instance.ToggleStaticVRSubPanel(value); } }
        private bool initialized = false;
        [SerializeField] private bool _isVisible;
        public GameObject SubPanel;

        [Header("StaticVR - Preview raw")]
        public RectTransform Cursor_Left;
        public RectTransform Cursor_Right;
        public RectTransform Cursor_Global;

        public Text Text_Title;
        public Text Text_TotalWeight;
        public Text Text_Tare;

        Coroutine C_ShowInformationPopup;

        string translation_totalWeight;
        string translation_tare;
        string translation_title;

        void Start()
        {
            Translations();
            if (!initialized)
            {
                InterfaceToValues();
                initialized = true;
            }
            else
            {
                ValuesToInterface();
            }
            Text_Title.text = translation_title;
            Text_Tare.text = translation_tare;
            StartCoroutine(RefreshTexts());

            SubPlatformPanel_UIManager.instance.ToggleStaticVRSubPanel(isVisible);
        }

        // Hiding the panel stops its coroutines: refresh again when it shows.
        void OnEnable()
        {
            // Before Start runs, this field is null, so the first enable leaves it to Start and
            // only one refresh loop starts.
            if (translation_totalWeight != null)
                StartCoroutine(RefreshTexts());
        }

        private void Update()
        {
            ValuesToInterface();
        }

        public void Tare()
        {
            StaticVR_Manager.Input.Tare();
        }

        public AspectRatioFitter aspectRatioFitter;
        void ValuesToInterface()
        {
            PlaceCursor(Cursor_Left, StaticVR_Manager.Input.GetLeftCenterOfPressure(false));
            PlaceCursor(Cursor_Right, StaticVR_Manager.Input.GetRigthCenterOfPressure(false));
            PlaceCursor(Cursor_Global, StaticVR_Manager.Input.GetGlobalCenterOfPressure(false));

            #region Elements set up
            // Example: size (0.5, 0.4) plus gap (0.1, 0) gives a ratio of 0.6 / 0.4 = 1.5.
            Vector2 size = (StaticVR_Manager.GetPlatformsSize() + StaticVR_Manager.GetPlatformsGap());
            aspectRatioFitter.aspectRatio = size.x / size.y;
            #endregion
        }

        IEnumerator RefreshTexts()
        {
            // Ends when the object is deactivated; the wait uses real time, so a zero timeScale
            // does not stop updates.
            while(gameObject != null && gameObject.activeInHierarchy)
            {
                if (StaticVR_Manager.instance != null)
                {
                    Text_TotalWeight.text = translation_totalWeight + "\n" + StaticVR_Manager.Input.GetTotalWeight(true).ToString("F1") + "kg";
                }
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
        void PlaceCursor(RectTransform cursor, Vector2 position)
        {
            // Clamping keeps the cursor inside its parent, so (1.3, -0.2) becomes (1, 0); equal
            // min and max anchors pin it to one point.
            Vector2 anchor = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            cursor.anchorMax = anchor;
            cursor.anchorMin = anchor;
        }

        void InterfaceToValues()
        {
        }

        void Translations()
        {
            translation_title = Translation("StaticVR settings", "Paramètres de StaticVR");
            translation_totalWeight = Translation("Total weight:", "Poids total :");
            translation_tare = Translation("Tare", "Tare");
        }


        #region Translation
        string Translation(string en, string fr)
        {
            // Any language other than "French" gets the English text.
            return (LocalizationManager.CurrentLanguage == "French") ? fr : en;
        }
        /// <summary>
        /// Example: 10 gives "10.00 kg" in French and "22.05 lbs" otherwise.
        /// </summary>
        string UnitConversion_kg_or_lbs(float value, bool showUnit = false, string format = "F2")
        {
            if (LocalizationManager.CurrentLanguage == "French")
                return value.ToString(format) + (showUnit ? " kg" : "");
            else
                return (value * 2.20462f).ToString(format) + (showUnit ? " lbs" : "");
        }

        #endregion

    }
}
