/*
 * Drives the StaticVR settings panel. Start loads English or French strings and fills the labels.
 * Update moves the pressure cursors, shows the pop-ups and the hover info panel, and appends
 * samples to four rolling graphs. The RefreshTexts coroutine rewrites the weights, the port list
 * and the state twice a second. All live data is read from StaticVR_Manager and its Input, and the
 * buttons and sliders call back into StaticVR_Manager. Whether the graph and port sections are
 * shown follows GlobalSettings, re-applied every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using I2.Loc;

using LorreNix.PlatformPackage.UI;

namespace LorreNix.PlatformPackage.StaticVR
{
    /// <summary>
    /// Main UI script for StaticVR.
    /// The UI panel of StaticVR is composed of 3 elements:
    /// - The green and yellow squares containing cursors for the raw data of the left and right platforms.
    /// - The blue square contains the smoothed overall data as well as the sliders to configure the settings.
    /// - The panel on the right lists the state of the computer ports connected to StaticVR.
    /// </summary>
    public class StaticVR_UIManager : MonoBehaviour
    {
        /// <summary>
        /// Whether this panel is active in the hierarchy gates the per-frame cursor, info panel and
        /// graph updates in Update.
        /// </summary>
        public GameObject mainPanel;
        [Header("StaticVR - State")]
        public Text Text_state;
        public Text Text_searchButton;

        [Header("StaticVR -  Selected Model")]
        public Text Text_selectedModel;

        [Header("StaticVR - Preview raw")]
        public RectTransform Cursor_Left;
        public RectTransform Cursor_Right;
        public RectTransform Cursor_Global;
        public Text Text_RawData;
        public Text Text_LeftWeight;
        public Text Text_RightWeight;
        public Text Text_TotalWeight;

        [Header("StaticVR - Preview smooth & settings")]
        public RectTransform Cursor_Smooth;
        public Text Text_SmoothDataAndSettings;
        public Text Text_translation_Tare;
        public Text Text_translation_Lissage;
        public Text Text_Sensitivity;
        public Slider Slider_Smoothness;
        public Slider Slider_Sensitivity;

        [Header("StaticVR - Graphics")]
        public Text Text_Graphics;
        public Text Text_RaxData2;
        public Text Text_SmoothData;
        public Text Text_FrontLabel;
        public Text Text_RearLabel;
        public Text Text_LeftLabel;
        public Text Text_RightLabel;
        public UILineRenderer lineRendererRaw_AP; // Raw data, Antero-posterior axis;
        public UILineRenderer lineRendererRaw_ML; // Raw data, Médio-latéral axis;
        public UILineRenderer lineRendererSmooth_AP; // Smooth data, Antero-posterior axis;
        public UILineRenderer lineRendererSmooth_ML; // Smooth data, Médio-latéral axis;

        [Header("StaticVR - Ports state")]
        public Text Text_PortsStateTitle;
        public Text Text_PortsState;


        // Translations
        string translation_state;
        string translation_searchButton;
        string translation_rawData;
        string translation_totalWeight;
        string translation_smoothDataAndSettings;
        string translation_tare;
        string translation_smoothness;
        string translation_sensitivity;
        string translation_graphics;
        string translation_smoothData;
        string translation_front;
        string translation_rear;
        string translation_left;
        string translation_right;
        string translation_portsState;
        /// <summary>
        /// Texts for each PlatformState; GetStateString picks among them.
        /// </summary>
        string translation_state_inactive;
        string translation_state_active;
        string translation_state_leftPlatformFound;
        string translation_state_rightPlatformFound;
        string translation_state_allPlatformsFound;
        string translation_state_leftPlatformReading;
        string translation_state_rightPlatformReading;
        string translation_state_allPlatformsReading;

        public Text TextPlatformState;
        public Button ButtonPlatformState;
        public Image ImagePlatformState;

        /// <summary>
        /// Update re-applies these objects' visibility from GlobalSettings every frame, so any
        /// state set elsewhere is overwritten on the next frame.
        /// </summary>
        public GameObject[] graphicsGameObjects;
        public GameObject[] portStateGameObjects;

        /// <summary>
        /// Rolling histories, one per graph: raw and smoothed, each on both axes. FillLineRenderer
        /// keeps at most the latest 100 samples in each.
        /// </summary>
        private List<float> _rawDataAP = new List<float>();
        private List<float> _rawDataML = new List<float>();
        private List<float> _smoothDataAP = new List<float>();
        private List<float> _smoothDataML = new List<float>();

        /// <summary>
        /// Hover sources for the info panel; each one selects a title and a body text in Update.
        /// </summary>
        public UIElementHover rawDataInformations;
        public UIElementHover smoothDataInformations;
        public UIElementHover graphicsInformations;
        public UIElementHover statesInformations;

        public RectTransform informationPanel;
        public Text informationPanelTitle;
        public Text informationPanelContent;

        [Header("StaticVR - PopUps")]
        public GameObject PopUpDisconnected;
        public Text Text_PopUpDisconnectedHeader;
        public Text Text_PopUpDisconnedtedLabel;
        public GameObject PopUpTare;
        public Text Text_PopUpTareHeader;
        public Text Text_PopUpTareLabel;

        string translation_info_rawData;
        string translation_info_smoothData;
        string translation_info_graphics;
        string translation_info_states;

        string translation_PopUpDisconnectedHeader;
        string translation_PopUpDisconnedtedLabel;
        string translation_PopUpTareHeader;
        string translation_PopUpTareLabel;

        Coroutine C_ShowInformationPopup = null;

        StaticVR_SubUIManager[] staticVR_SubUIManagers;

        [Space]
        public AspectRatioFitter aspectRatioFitter;

        // Called by Unity when this script is instantiated in a scene.
        // Initializes parameters and loads the translations.
        void Start()
        {
            if (staticVR_SubUIManagers == null)
            {
                // FindObjectsOfType returns the sub-managers found in the loaded scenes; the
                // following check guarantees an array either way.
                staticVR_SubUIManagers = Object.FindObjectsOfType<StaticVR_SubUIManager>();
            }
            if (staticVR_SubUIManagers == null)
            {
                staticVR_SubUIManagers = new StaticVR_SubUIManager[0];
            }

            // Must run before the label assignments below, which read the strings it sets.
            Translations();

            SetSelectedModelText(StaticVR_Manager.instance.CurrentPlatformModel.ToString());

            // initialized is static, so it is shared by every instance. Only the first panel to
            // run Start during the application's run takes the first branch. Panels started later,
            // such as after a scene reload, copy the current manager values into the cursors and
            // sliders instead.
            if (!initialized)
            {
                InterfaceToValues();
                initialized = true;
            }
            else
            {
                ValuesToInterface();
            }

            Text_state.text = translation_state;
            Text_searchButton.text = translation_searchButton;
            Text_RawData.text = translation_rawData;
            Text_SmoothDataAndSettings.text = translation_smoothDataAndSettings;
            Text_translation_Tare.text = translation_tare;
            Text_translation_Lissage.text = translation_smoothness;
            Text_Sensitivity.text = translation_sensitivity;
            Text_Graphics.text = translation_graphics;
            Text_RaxData2.text = translation_rawData;
            Text_SmoothData.text = translation_smoothData;
            Text_FrontLabel.text = translation_front;
            Text_RearLabel.text = translation_rear;
            Text_LeftLabel.text = translation_left;
            Text_RightLabel.text = translation_right;
            Text_PortsStateTitle.text = translation_portsState;

            Text_PopUpDisconnectedHeader.text = translation_PopUpDisconnectedHeader;
            Text_PopUpDisconnedtedLabel.text = translation_PopUpDisconnedtedLabel;
            Text_PopUpTareHeader.text = translation_PopUpTareHeader;
            Text_PopUpTareLabel.text = translation_PopUpTareLabel;
            // Started here because OnEnable skips it on first activation, when the strings are
            // still null.
            StartCoroutine(RefreshTexts());
        }

        // Hiding the panel (closing it, or another tab) stops its coroutines: refresh again when it shows.
        void OnEnable()
        {
            // On first activation OnEnable runs before Start, while translation_state is still
            // null. This check keeps a second RefreshTexts loop from starting alongside the one
            // Start launches.
            if (translation_state != null)
                StartCoroutine(RefreshTexts());
        }

        // Called by Unity to refresh the data of the script every frame.
        // Calls ValuesToInterface() to refresh the interface every frame if the panel is active.
        void Update()
        {
            if (PopUpDisconnected != null)
            {
                // The disconnected pop-up shows only while pop-ups are enabled and the platforms
                // are not reading.
                PopUpDisconnected.SetActive(StaticVR_Manager.instance.PopUpsActive && !StaticVR_Manager.IsPlatformsReading());
            }
            if (PopUpTare != null)
            {
                // A raw weight above 1000, or strictly between 3 and 20, counts as inconsistent.
                // For example, 10 shows the tare pop-up, while 0, 70 or exactly 1000 leave it
                // hidden.
                PopUpTare.SetActive(StaticVR_Manager.instance.PopUpsActive && (StaticVR_Manager.Input.GetWeight(false) > 1000 || StaticVR_Manager.Input.GetWeight(false) > 3 && StaticVR_Manager.Input.GetWeight(false) < 20));
            }
            // Cursors, the info panel and the graphs update only while the main panel is visible;
            // otherwise the drawn graph points are cleared.
            if (mainPanel.activeInHierarchy)
            {
                ValuesToInterface();

                if (rawDataInformations.isHovered || smoothDataInformations.isHovered || graphicsInformations.isHovered || statesInformations.isHovered)
                {
                    // Text and position are set only at the moment the info panel opens, so it
                    // stays in place while the pointer remains over a hovered element.
                    if (!informationPanel.gameObject.activeSelf)
                    {
                        informationPanel.gameObject.SetActive(true);

                        // If several areas report a hover, the first one in this order wins.
                        if (rawDataInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_rawData;
                            informationPanelContent.text = translation_info_rawData;
                        }
                        else if (smoothDataInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_smoothDataAndSettings;
                            informationPanelContent.text = translation_info_smoothData;
                        }
                        else if (graphicsInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_graphics;
                            informationPanelContent.text = translation_info_graphics;
                        }
                        else if (statesInformations.isHovered)
                        {
                            informationPanelTitle.text = translation_portsState;
                            informationPanelContent.text = translation_info_states;
                        }

                        // Content and title are rebuilt before the panel, so the panel's preferred
                        // size reflects the new text when width and height are read.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanelContent.GetComponent<RectTransform>());
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanelTitle.GetComponent<RectTransform>());
                        LayoutRebuilder.ForceRebuildLayoutImmediate(informationPanel);
                        float width = LayoutUtility.GetPreferredWidth(informationPanel);
                        float height = LayoutUtility.GetPreferredHeight(informationPanel);
                        // Puts the panel at the pointer and shifts it left or down by its own size
                        // when it would run past the screen edge. Example: pointer x 1800, width
                        // 300 and screen 1920 give 2100, which exceeds 1920, so x becomes 1500.
                        informationPanel.position = Input.mousePosition - new Vector3((Input.mousePosition.x + width) > Screen.width ? width : 0, (Input.mousePosition.y + height) > Screen.height ? height : 0);
                    }
                }
                else
                {
                    // Leaving all four areas hides the panel, so the next hover lays it out again.
                    if (C_ShowInformationPopup != null)
                    {
                        StopCoroutine(C_ShowInformationPopup);
                    }
                    C_ShowInformationPopup = null;
                    informationPanel.gameObject.SetActive(false);
                }

                // Each axis feeds its own graph: y is used as the antero-posterior value and x as
                // the medio-lateral one, for both raw and smoothed data.
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(false).y, _rawDataAP, lineRendererRaw_AP);
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(false).x, _rawDataML, lineRendererRaw_ML);
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(true).y, _smoothDataAP, lineRendererSmooth_AP);
                FillLineRenderer(StaticVR_Manager.Input.GetAxis(true).x, _smoothDataML, lineRendererSmooth_ML);
            }
            else
            {
                // Only the drawn points are cleared; the sample lists keep their contents.
                lineRendererRaw_AP.Points = new Vector2[0];
                lineRendererRaw_ML.Points = new Vector2[0];
                lineRendererSmooth_AP.Points = new Vector2[0];
                lineRendererSmooth_ML.Points = new Vector2[0];
            }

            // Null entries in both arrays are skipped.
            foreach (GameObject go in graphicsGameObjects)
            {
                if (go != null)
                {
                    go.SetActive(GlobalSettings.Instance.IsGraphicsEnabled());
                }
            }
            foreach (GameObject go in portStateGameObjects)
            {
                if (go != null)
                {
                    go.SetActive(GlobalSettings.Instance.IsPortStatesEnabled());
                }
            }
        }

        /// <summary>
        /// Appends one sample, then drops the oldest entries beyond maxCount, so the list holds the
        /// latest 100 by default. It returns before adding anything when the renderer is hidden in
        /// the hierarchy, so no samples are collected while that graph is not shown.
        /// </summary>
        private void FillLineRenderer(float value, List<float> list, UILineRenderer lineRenderer, int maxCount = 100)
        {
            if (!lineRenderer.gameObject.activeInHierarchy)
            {
                return;
            }

            list.Add(value);
            while (list.Count > maxCount)
            {
                list.RemoveAt(0);
            }

            if (lineRenderer.gameObject.activeSelf)
            {
                lineRenderer.Points = GetOptimisedArray(list, maxCount);
            }
        }

        /// <summary>
        /// Maps samples to normalized points. x spreads the indices over 0..1, and y maps a value
        /// in -1..1 to 0..1. Example: with 100 samples, index 99 gives x = 99/99 = 1, and a value
        /// of -1 gives y = 0.5 - 0.5 = 0. With one sample the divisor is max(1, 0) = 1, so x is 0
        /// rather than a division by zero.
        /// </summary>
        private Vector2[] GetOptimisedArray(List<float> list, int maxCount = 100)
        {
            List<Vector2> result = new List<Vector2>();
            for (int i = 0; i < Mathf.Min(maxCount, list.Count); i++)
            {
                result.Add(new Vector2(i / Mathf.Max(1f, Mathf.Min(maxCount, list.Count) - 1f), 0.5f + (list[i] / 2f)));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Does nothing when no label is assigned.
        /// </summary>
        public void SetSelectedModelText(string model)
        {
            if (Text_selectedModel)
            {
                Text_selectedModel.text = "Model : " + model;
            }
        }

        // Start searching for the connected platforms.
        public void Activate()
        {
            StaticVR_Manager.Activate();
        }

        // Launch the taring of the platforms.
        public void Tare()
        {
            StaticVR_Manager.Input.Tare();
        }

        // Used by the lissage slider.
        public void SetSmoothness(float value)
        {
            StaticVR_Manager.SetSmoothness(value);
        }

        // Used by the sensitivity slider.
        public void SetSensitivity(float value)
        {
            StaticVR_Manager.SetSensitivity(value);
        }

        /// <summary>
        /// Copies the manager state into the widgets. Update calls it every frame while the panel
        /// is visible, and Start calls it once on panels started after the first.
        /// </summary>
        private void ValuesToInterface()
        {
            PlaceCursor(Cursor_Left, StaticVR_Manager.Input.GetLeftCenterOfPressure(false));
            PlaceCursor(Cursor_Right, StaticVR_Manager.Input.GetRigthCenterOfPressure(false));
            PlaceCursor(Cursor_Global, StaticVR_Manager.Input.GetGlobalCenterOfPressure(false));

            PlaceCursor(Cursor_Smooth, StaticVR_Manager.Input.GetGlobalCenterOfPressure(true));

            if (StaticVR_Manager.instance != null)
            {
                Slider_Smoothness.value = StaticVR_Manager.instance.smoothingTime;
            }

            if (StaticVR_Manager.instance != null)
            {
                Slider_Sensitivity.value = StaticVR_Manager.instance.sensitivity;
            }

            // The aspect ratio of the pressure area follows the combined platform size plus gap.
            // Example: a size of (0.4, 0.6) plus a gap of (0.2, 0) gives 0.6 / 0.6 = 1.
            Vector2 size = StaticVR_Manager.GetPlatformsSize() + StaticVR_Manager.GetPlatformsGap();

            aspectRatioFitter.aspectRatio = size.x / size.y;
        }

        // Refreshes text in the interface.
        IEnumerator RefreshTexts()
        {
            // The loop waits in real time, so refreshing continues even when Time.timeScale is 0.
            while (gameObject != null && gameObject.activeInHierarchy)
            {
                if (StaticVR_Manager.instance != null)
                {
                    if (Text_PortsState.gameObject.activeInHierarchy)
                    {
                        // The port list is rebuilt from scratch on each pass, with one " - port:
                        // state" line per entry.
                        Text_PortsState.text = string.Empty;
                        foreach (KeyValuePair<string, string> port in StaticVR_Manager.instance.portsState)
                        {
                            Text_PortsState.text += " - " + port.Key + ": " + port.Value + "\n";
                        }
                    }

                    // Percentages arrive as fractions and are scaled by 100; for example, 0.42
                    // shows as 42.0%.
                    Text_LeftWeight.text = StaticVR_Manager.Input.GetLeftWeight(true).ToString("F1") + "\n" + (100 * StaticVR_Manager.Input.GetLeftPercentage(true)).ToString("F1") + "%";
                    Text_RightWeight.text = StaticVR_Manager.Input.GetRightWeight(true).ToString("F1") + "\n" + (100 * StaticVR_Manager.Input.GetRightPercentage(true)).ToString("F1") + "%";
                    Text_TotalWeight.text = translation_totalWeight + "\n" + StaticVR_Manager.Input.GetTotalWeight(true).ToString("F1") + "kg";

                    bool isActive = StaticVR_Manager.IsActive();
                    bool isReading = StaticVR_Manager.IsPlatformsReading();
                    // Green when active and reading, orange when active but not reading, dark red
                    // when inactive.
                    Color state = isActive ? (isReading ? Color.green : new Color(1f, 0.7f, 0f, 1f)) : new Color(0.8f, 0, 0, 1);
                    ImagePlatformState.color = state;
                    TextPlatformState.color = state;
                    TextPlatformState.text = translation_state + " " + GetStateString(StaticVR_Manager.GetState());
                    // The search button appears only while StaticVR is inactive, so a search can
                    // be started from here.
                    ButtonPlatformState.gameObject.SetActive(!isActive);
                }
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        // Cursors placement
        private void PlaceCursor(RectTransform cursor, Vector2 position)
        {
            // Positions are treated as fractions of the parent rect, and clamping keeps the
            // cursors inside it. Setting both anchors to the same point pins the cursor there; for
            // example, (1.3, 0.5) becomes the middle of the right edge.
            Vector2 anchor = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            cursor.anchorMax = cursor.anchorMin = anchor;
        }

        // Returns StaticVR state in text
        private string GetStateString(StaticVR_Manager.PlatformState platformState)
        {
            switch (platformState)
            {
                case StaticVR_Manager.PlatformState.Active:
                    return translation_state_active;

                case StaticVR_Manager.PlatformState.LeftPlatformFound:
                    return translation_state_leftPlatformFound;

                case StaticVR_Manager.PlatformState.RightPlatformFound:
                    return translation_state_rightPlatformFound;

                case StaticVR_Manager.PlatformState.AllPlatformsFound:
                    return translation_state_allPlatformsFound;

                case StaticVR_Manager.PlatformState.LeftPlatformReading:
                    return translation_state_leftPlatformReading;

                case StaticVR_Manager.PlatformState.RightPlatformReading:
                    return translation_state_rightPlatformReading;

                case StaticVR_Manager.PlatformState.AllPlatformsReading:
                    return translation_state_allPlatformsReading;

                // Any state not listed falls through to the inactive text.
                default:
                case StaticVR_Manager.PlatformState.Inactive:
                    return translation_state_inactive;
            }
        }

        // Used to load the states at the start of the scripts.
        public static bool initialized = false;
        private void InterfaceToValues()
        {
        }

        // Get the translations.        
        private void Translations()
        {
            // Called only from Start, so these strings follow the language that was current when
            // the panel started.
            translation_state = Translation("State:", "Etat :");
            translation_searchButton = Translation("Search", "Recherche");
            translation_rawData = Translation("Raw data", "Données brutes");
            translation_totalWeight = Translation("Total weight:", "Poids total :");
            translation_smoothDataAndSettings = Translation("Smooth data & settings", "Données lissées & réglages");
            translation_tare = Translation("Tare", "Tare");
            translation_smoothness = Translation("Smoothness", "Lissage");
            translation_sensitivity = Translation("Sensitivity", "Sensibilité");
            translation_graphics = Translation("Graphics", "Graphiques");
            translation_smoothData = Translation("Smooth data", "Données lissées");
            translation_front = Translation("Front", "Avant");
            translation_rear = Translation("Rear", "Arrière");
            translation_left = Translation("Left", "Gauche");
            translation_right = Translation("Right", "Droite");
            translation_portsState = Translation("Ports state", "Etat des ports");
            translation_state_inactive = Translation("Inactive", "Non connectées");
            translation_state_active = Translation("Searching...", "Recherche...");
            translation_state_leftPlatformFound = Translation("Searching (right)...", "Recherche (droite)...");
            translation_state_rightPlatformFound = Translation("Searching (left)...", "Recherche (gauche)...");
            translation_state_allPlatformsFound = Translation("Platforms found", "Plateformes trouvées");
            translation_state_leftPlatformReading = Translation("Running (left)", "Connecté (gauche)");
            translation_state_rightPlatformReading = Translation("Running (right)", "Connecté (droite)");
            translation_state_allPlatformsReading = Translation("Running", "Connecté");

            translation_info_rawData = Translation("Raw data sent by the platforms.\n\n<b>Yellow points: </b>CoP for each platform.\n<b>Blue point : </b>Global CoP.", "Données brutes envoyées par les plateformes.\n\n<b>Points jaunes : </b>CdP de chaque pied.\n<b>Point bleu : </b>CdP global.");
            translation_info_smoothData = Translation("Data smoothed from the \"Smoothness\" parameter.\n\n<b>Tare:</b> Zero-out the platforms (must be done without weight on the platforms).\n<b>Smoothness: </b>Strength of the smoothness apply to the data.\n<b>Sensibility: </b>Multiplicator apply on the received data.\n(Decrease to reduce the movement sensibility).", "Données lissées à partir du paramètre \"Lissage\".\n\n<b>Tare : </b>Remise à zéro des plateformes (doit être réalisé à vide).\n<b>Lissage : </b>Force du lissage appliqué sur les données.\n<b>Sensibilité : </b>Multiplicateur appliqué aux données reçues.\n(Diminuer pour réduire la sensibilité de mouvement)");
            translation_info_graphics = Translation("Center of pressure position graph.\n\nHide or show raw and smoothg data.", "Graphiques de position du centre de pression.\n\nCacher ou afficher les données brutes ou lissées.");
            translation_info_states = Translation("Computer ports list\nand state description", "Liste des ports de l'ordinateur\net descriptif de l'état.");

            translation_PopUpDisconnectedHeader = Translation("StaticVR not found", "StaticVR déconnectées");
            translation_PopUpDisconnedtedLabel = Translation("StaticVR force plates are not found.\nPlease check that they are correctly plugged in.", "Les plateformes StaticVR ne sont pas détectées.\nVeuillez vérifier leur branchement.");
            translation_PopUpTareHeader = Translation("StaticVR Tare", "Tare des StaticVR");
            translation_PopUpTareLabel = Translation("Inconsistent weight detected.\nPlease tare the StaticVR <b>without</b> anyone standing on it.", "Incohérence détectée.\nVeuillez tarer les plateformes StaticVR <b>à vide</b>.");
        }

        // Returns the transation depending on the language selected.
        private string Translation(string en, string fr)
        {
            // Only the exact name "French" selects French; every other language gets English.
            if (LocalizationManager.CurrentLanguage == "French")
            {
                return fr;
            }
            return en;
        }

        // Used the get the strings from the unit conversion.
        private string UnitConversion_kg_or_lbs(float value, bool showUnit = false, string format = "F2")
        {
            // French keeps kilograms; any other language converts at 2.20462 lbs per kg. Example:
            // 70 with format F2 gives "154.32 lbs" when showUnit is true.
            if (LocalizationManager.CurrentLanguage == "French")
            {
                return value.ToString(format) + (showUnit ? " kg" : "");
            }
            return (value * 2.20462f).ToString(format) + (showUnit ? " lbs" : "");
        }
    }
}
