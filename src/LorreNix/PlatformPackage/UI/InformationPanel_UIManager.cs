/*
 * Drives an information panel that shows a colored FPS readout, mirrors developer options held in
 * GlobalSettings, and starts or stops CSV recording through the DataRecorder singleton. Start
 * fills every label once, in English or French, and sets the default save folder to the desktop.
 * Update runs each frame: it keeps a rolling window of frame times, rewrites the toggles from
 * GlobalSettings, and enables each recording toggle only while no recording runs and its data
 * source is active. The Toggle* methods store the user's choices in GlobalSettings, and the
 * recorder methods pass the folder and the selected toggles to DataRecorder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using SFB;
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.MotionVR;

namespace LorreNix.PlatformPackage.UI
{
    public class InformationPanel_UIManager : MonoBehaviour
    {
        [Header("Misc settings")]
        public Text Text_ExecutionSpeed;

        [Header("Additionnal options")]
        public Text Text_AdditionnalOptions;
        public Text Text_EnableDeveloperOptions;
        public Toggle Toggle_EnableDeveloperOptions;
        public Toggle Toggle_DisplayGraphics;
        public Toggle Toggle_DisplayState;

        [Header("Recording options")]
        public GameObject Panel_Recording;
        public Text Text_RecordSettings;
        public Text Text_StaticVR;
        public Text Text_RawData;
        public Text Text_SmoothData;
        public Text Text_MotionVR;
        public Text Text_PlatformData;
        public Text Text_SaveAs;
        public Text Text_Placeholder;
        public Text Text_Parcourir;
        public Text Text_StartRecording;
        public Text Text_StopRecording;
        public Text Text_ToggleGraphics;
        public Text Text_ToggleState;

        public Toggle Toggle_RecordRawData;
        public Toggle Toggle_RecordSmoothData;
        public Toggle Toggle_RecordPlatformData;

        public InputField InputField_Path;
        public Button Button_Browse;
        public Button startRecordingButton;

        public GameObject Button_StopRecording;

        private string translation_executionSpeed;
        private string translation_additionnalSettings;
        private string translation_enableDevOptions;
        private string translation_recordingData;
        private string translation_staticVR;
        private string translation_rawData;
        private string translation_smoothData;
        private string translation_motionVR;
        private string translation_platformData;
        private string translation_saveAs;
        private string translation_placeholder;
        private string translation_browse;
        private string translation_startRecording;
        private string translation_stopRecording;
        private string translation_displayGraphics;
        private string translation_displayStates;

        /// <summary>
        /// Most recent frame durations, capped at ten entries in Update and averaged by
        /// GetFPSString.
        /// </summary>
        private List<float> _deltaTimes = new List<float>();

        private InformationPanel_SubUIManager[] informationPanel_SubUIManagers;

        void Start()
        {
            // Prévention de bug sur les subUI.
            if (informationPanel_SubUIManagers == null) { informationPanel_SubUIManagers = FindObjectsOfType<InformationPanel_SubUIManager>(); }
            if (informationPanel_SubUIManagers == null) { informationPanel_SubUIManagers = new InformationPanel_SubUIManager[0]; }

            // Initialisation des traductions.
            Translations();
            Text_AdditionnalOptions.text = translation_additionnalSettings;
            Text_RecordSettings.text = translation_recordingData;
            Text_EnableDeveloperOptions.text = translation_enableDevOptions;
            Text_StaticVR.text = translation_staticVR;
            Text_RawData.text = translation_rawData;
            Text_SmoothData.text = translation_smoothData;
            Text_MotionVR.text = translation_motionVR;
            Text_PlatformData.text = translation_platformData;
            Text_SaveAs.text = translation_saveAs;
            Text_Placeholder.text = translation_placeholder;
            Text_Parcourir.text = translation_browse;
            Text_StartRecording.text = translation_startRecording;
            Text_StopRecording.text = translation_stopRecording;
            // Default destination for recordings until the user browses to or types another
            // folder.
            InputField_Path.text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            Button_Browse.transform.GetComponentInChildren<Text>().text = translation_browse;
            Text_ToggleGraphics.text = translation_displayGraphics;
            Text_ToggleState.text = translation_displayStates;
        }

        void Update()
        {
            // Calcul du temps par frame.
            if (Time.deltaTime > 0) { _deltaTimes.Add(Time.deltaTime); }
            // Dropping the oldest entries keeps the window at the last ten frames.
            while (_deltaTimes.Count > 10) { _deltaTimes.RemoveAt(0); }
            Text_ExecutionSpeed.text = translation_executionSpeed + " <b>" + GetFPSString() + "</b>";

            // Options d'enregistrement
            Button_StopRecording.SetActive(DataRecorder.GetSingleton().IsRecording());  

            // These toggles are rewritten from GlobalSettings every frame, so a user's change
            // lasts only if it reaches GlobalSettings, as the Toggle* methods below do.
            Toggle_EnableDeveloperOptions.isOn = GlobalSettings.Instance.developerOptionsEnabled;

            // The graphics and port-state toggles can be changed only while developer options are
            // enabled, but they still show their stored values when locked.
            Toggle_DisplayGraphics.interactable = GlobalSettings.Instance.developerOptionsEnabled;
            Toggle_DisplayGraphics.isOn = GlobalSettings.Instance.developerOption_GraphicsEnabled;

            Toggle_DisplayState.interactable = GlobalSettings.Instance.developerOptionsEnabled;
            Toggle_DisplayState.isOn = GlobalSettings.Instance.developerOption_PortStatesEnabled;

            // Recording choices are locked during a recording; raw and smoothed data also need
            // StaticVR to be active.
            Toggle_RecordRawData.interactable =
                !DataRecorder.GetSingleton().IsRecording() &&
                StaticVR_Manager.IsActive();

            Toggle_RecordSmoothData.interactable =
                !DataRecorder.GetSingleton().IsRecording() &&
                StaticVR_Manager.IsActive();

            // Platform data also requires a valid MotionVR system and an existing, active manager
            // instance.
            Toggle_RecordPlatformData.interactable =
                !DataRecorder.GetSingleton().IsRecording() &&
                (MotionVR_Manager.IsCurrentSystemValid() &&
                MotionVR_Manager.instance != null &&
                MotionVR_Manager.instance.isActive);

            // A source that is not active has its toggle forced off, so StartRecording does not
            // pass that source on as selected.
            if (!StaticVR_Manager.IsActive()) {
                Toggle_RecordRawData.isOn = false;
                Toggle_RecordSmoothData.isOn = false;
            }

            if (!MotionVR_Manager.IsCurrentSystemValid() ||
                MotionVR_Manager.instance == null ||
                !MotionVR_Manager.instance.isActive) {
                Toggle_RecordPlatformData.isOn = false;
            }

            // Recording can start only when at least one data type is selected.
            startRecordingButton.interactable = (Toggle_RecordRawData.isOn ||
                                                Toggle_RecordSmoothData.isOn ||
                                                Toggle_RecordPlatformData.isOn);
        }

        /// <summary>
        /// Handler for the developer options toggle; Update reads this value back every frame.
        /// </summary>
        public void ToggleDeveloperOptions(bool value) {
            GlobalSettings.Instance.developerOptionsEnabled = value;
        }

        public void ToggleShowGraphics(bool value) {
            GlobalSettings.Instance.developerOption_GraphicsEnabled = value;
        }

        public void TogglePortsState(bool value) {
            GlobalSettings.Instance.developerOption_PortStatesEnabled = value;
        }

        void Translations()
        {
            translation_executionSpeed = Translation("Execution speed:", "Vitesse d'exécution :");
            translation_additionnalSettings = Translation("Additionnal options", "Options supplémentaires");
            translation_enableDevOptions = Translation("Enable developer options", "Activer les options de développement");
            translation_recordingData = Translation("Recording options", "Options d'enregistrement");
            translation_staticVR = Translation("StaticVR:", "StaticVR :");
            translation_rawData = Translation("Raw data", "Données brutes");
            translation_smoothData = Translation("Smooth data", "Données lissées");
            translation_motionVR = Translation("MotionVR:", "MotionVR :");
            translation_platformData = Translation("Raw position (Tilt & height)", "Position brute (Inclinaison & hauteur)");
            translation_saveAs = Translation("Save data as", "Enregistrer les données sous :");
            translation_placeholder = Translation("Enter a path", "Entrer un chemin d'accès");
            translation_browse = Translation("Browse", "Parcourir");
            translation_startRecording = Translation("Start recording", "Démarrer l'enregistrement");
            translation_stopRecording = Translation("Stop recording", "Arrêter l'enregistrement");
            translation_displayGraphics = Translation("[StaticVR] Display graphics", "[StaticVR] Afficher les graphiques");
            translation_displayStates = Translation("[StaticVR] Display ports state", "[StaticVR] Afficher l'état des ports");
        }

        string Translation(string en, string fr)
        {
            // Only the exact language name "French" selects French, and every other language falls
            // back to English.
            if (LocalizationManager.CurrentLanguage == "French")
                return fr;
            else
                return en;
        }

        string GetFPSString()
        {
            // The sum starts at 0.001 rather than 0. For example, ten frames of 0.0111 s sum to
            // 0.112, which averages 0.0112 s and gives about 89 FPS, shown in green.
            float averageFrameTime = 0.001f;
            foreach (float f in _deltaTimes) { averageFrameTime += f; }
            averageFrameTime /= _deltaTimes.Count;

            float fps = (1 / averageFrameTime);

            // 85 FPS and above shows in green, 75 up to 85 in orange, and below 75 in red, always
            // without decimals.
            if (fps >= 85) { return "<color=#22b14c>" + fps.ToString("F0") + " FPS</color>"; }
            else if (fps >= 75) { return "<color=#ff7d27>" + fps.ToString("F0") + " FPS</color>"; }
            else { return "<color=#c00000>" + fps.ToString("F0") + " FPS</color>"; }
        }

        #region RECORDER
        public void BrowseAndSetFolder()
        {
            // Opens a picker for a single folder with no starting directory, and the path field
            // changes only when it returns at least one entry.
            string[] paths = StandaloneFileBrowser.OpenFolderPanel("Save data", String.Empty, false);
            if (paths != null && paths.Length > 0)
                InputField_Path.text = paths[0];
        }

        public void StartRecording()
        {
            // The file name joins the folder, "/Record_", the product name and a 12-hour timestamp
            // with an AM/PM marker. The toggles are passed in the order raw, smoothed, platform.
            DataRecorder.GetSingleton().StartRecording(
                InputField_Path.text + "/Record_" + Application.productName + "_" + DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss_tt") + ".csv",
                Toggle_RecordRawData.isOn, Toggle_RecordSmoothData.isOn, Toggle_RecordPlatformData.isOn
            );
        }

        public void StopRecording()
        {
            // Once recording stops, IsRecording turns false and the stop button hides on the next
            // Update.
            DataRecorder.GetSingleton().StopRecording();
        }
        #endregion
    }
}
