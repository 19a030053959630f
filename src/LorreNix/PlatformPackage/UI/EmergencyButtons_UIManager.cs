/*
 * Shows emergency-stop buttons, release buttons and a pop-up that follow the isInEmergencyStop
 * flag of MotionVR_Manager.instance. Start fills the labels with English or French text and hides
 * the release buttons and the pop-up. Update shows the stop buttons when the flag is off, and the
 * release buttons and pop-up when it is on, redoing this only when the flag differs from the last
 * state applied. The two public methods only set or clear the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.MotionVR;

// Provides emergency controls
// Engage to keep the platform safe for further interaction

namespace LorreNix.PlatformPackage.UI
{
    public class EmergencyButtons_UIManager : MonoBehaviour
    {
        public Button[] emergencyStopButtons;
        public Button[] restartButtons;
        public GameObject emergencyPopUp;

        // Pop-Up
        public Text emergencyPanelHeader;
        public Text[] emergencyStopButtonLabels;
        public Text[] emergencyReleaseButtonLabels;
        public Text emergencyPanelContent;

        // Translation
        private string translation_header;
        private string translation_popUpContent;
        private string translation_buttonEmergencyStop;
        private string translation_buttonEmergencyRelease;

        /// <summary>
        /// Last emergency state the buttons were set for; Update compares against it so that it
        /// acts only on changes.
        /// </summary>
        private bool previousEmergencyValue;


        private void Start()
        {
            Translations();
            foreach (Button restartButton in restartButtons)
                restartButton.gameObject.SetActive(false);

            emergencyPanelHeader.text = translation_header;
            foreach (Text buttonTextField in emergencyStopButtonLabels)
                buttonTextField.text = translation_buttonEmergencyStop;
            foreach (Text buttonTextField in emergencyReleaseButtonLabels)
                buttonTextField.text = translation_buttonEmergencyRelease;
            emergencyPanelContent.text = translation_popUpContent;
            emergencyPopUp.SetActive(false);

            // Seeded with the opposite of the current flag so the first Update always sees a
            // change and shows the buttons for the state at startup.
            previousEmergencyValue = !MotionVR_Manager.instance.isInEmergencyStop;
        }

        private void Update()
        {
            if (previousEmergencyValue != MotionVR_Manager.instance.isInEmergencyStop)
            {
                // Update the button states
                foreach (Button stopButton in emergencyStopButtons)
                    stopButton.gameObject.SetActive(!MotionVR_Manager.instance.isInEmergencyStop);
                foreach (Button restartButton in restartButtons)
                    restartButton.gameObject.SetActive(MotionVR_Manager.instance.isInEmergencyStop);
                emergencyPopUp.SetActive(MotionVR_Manager.instance.isInEmergencyStop);
                previousEmergencyValue = MotionVR_Manager.instance.isInEmergencyStop;
            }
        }

        /// <summary>
        /// Only sets the flag on MotionVR_Manager.instance; the buttons and pop-up change on the
        /// next Update.
        /// </summary>
        public void SetEmergencyStop()
        {
            MotionVR_Manager.instance.isInEmergencyStop = true;
        }
        public void StopEmergencyStop()
        {
            MotionVR_Manager.instance.isInEmergencyStop = false;
        }

        // Translations
        private void Translations()
        {
            translation_header = Translation("Emergency Stop", "Arrêt d'urgence");
            translation_popUpContent = Translation(
                "You have pressed an emergency stop button.\nThe platform will be stopped until the software is closed.\n\n" +
                "<b>Warning:</b>\nStopping the software or changing the selected window may trigger " +
                "the reset of the platform to the default position.",
                "Vous avez appuyé sur un bouton d'arrêt d'urgence.\nLa plateforme sera arrétée jusqu'à la fermeture du logiciel.\n\n" +
                "<b>Avertissement :</b>\nL'arrêt du logiciel ou le changement de fenêtre peut déclencher " +
                "la réinitialisation de la plateforme à la position par défaut.");
            translation_buttonEmergencyStop = Translation("Emergency Stop", "Arrêt d'urgence");
            translation_buttonEmergencyRelease = Translation("Release the platform", "Débloquer la plateforme");
        }
        /// <summary>
        /// Returns the French text only when the I2 localization's current language is exactly
        /// "French"; any other language gets English.
        /// </summary>
        private string Translation(string en, string fr)
        {
            return I2.Loc.LocalizationManager.CurrentLanguage == "French" ? fr : en;
        }
    }
}
