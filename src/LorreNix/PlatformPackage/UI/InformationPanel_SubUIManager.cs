/*
 * Shows a translated recording banner whenever the DataRecorder singleton reports an open
 * recording, with a blinking record icon.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.Recorder;

namespace LorreNix.PlatformPackage.UI
{
    public class InformationPanel_SubUIManager : MonoBehaviour
    {
        public GameObject RecordingPanel;
        public Text Text_Recording;
        public Image Image_Rec;

        // Translation
        private string translation_recording;

        private void Start()
        {
            Translations();

            Text_Recording.text = translation_recording;

            RecordingPanel.SetActive(false);
        }

        private void Update()
        {
            // Polled every frame; GetSingleton creates a recorder object if none exists yet.
            RecordingPanel.SetActive(DataRecorder.GetSingleton().IsRecording());
            // Time.time modulo 2 above 0.6 shows the icon for 1.4 s and hides it for 0.6 s in each
            // 2 s cycle.
            Image_Rec.gameObject.SetActive(Time.time % 2.0f > 0.6f); //Blinking effect
        }

        // Translations
        private void Translations()
        {
            translation_recording = Translation("Recording in progress...", "Enregistrement en cours...");
        }
        private string Translation(string en, string fr)
        {
            return I2.Loc.LocalizationManager.CurrentLanguage == "French" ? fr : en;
        }
    }
}
