/*
 * Controls a slide-in settings panel. Start picks a default header tab, places the panel open or
 * closed, and hides the panel and its button when neither StaticVR nor MotionVR is activated.
 * OpenOrClose launches a one-second Open or Close coroutine that slides the panel between its two
 * anchored positions. It disables the panel button until the animation finishes and _isOpened is
 * updated.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.MotionVR;

namespace LorreNix.PlatformPackage.UI
{
    public class MainPlatformPanel_UIManager : MonoBehaviour
    {
        public bool startHidden = true;

        public RectTransform settingsPanel;
        public Toggle[] headers;

        Vector2 openedAnchorPosition;
        Vector2 closedAnchorPosition;

        public Button openOrCloseButton;
        public Button openOrCloseButtonPanel;
        public RectTransform openOrCloseButton_Image;
        bool _isOpened;

        #region UNITY_UPDATES
        // Use this for initialization
        void Start()
        {
            // Initialisation du header
            if (headers.Length > 0)
                if (headers.ToList().Find(x => x.isOn) == null)
                    headers[0].isOn = true;

            // Initialisation du panel
            openedAnchorPosition = Vector2.zero;
            // The closed position offsets the panel by its own sizeDelta, so it slides by its full
            // width and height.
            closedAnchorPosition = settingsPanel.sizeDelta;

            _isOpened = !startHidden;
            settingsPanel.gameObject.SetActive(!startHidden);

            settingsPanel.anchoredPosition = (_isOpened ? openedAnchorPosition : closedAnchorPosition);
            openOrCloseButton_Image.localScale = (_isOpened ? Vector3.one : new Vector3(1, -1, 1));

            // Vérification des menus supplémentaires
            if (!StaticVR_Manager.instance.activated && !MotionVR_Manager.instance.activated)
            {
                settingsPanel.gameObject.SetActive(false);
                openOrCloseButton.gameObject.SetActive(false);
            }
            else
                headers[1].gameObject.SetActive(MotionVR_Manager.instance.activated);

            // Pop-ups follow StaticVR activation, whatever state the panel is in.
            StaticVR_Manager.instance.PopUpsActive = StaticVR_Manager.instance.activated;
        }
        #endregion

        #region SETTINGS_PANEL
        public void OpenOrClose()
        {
            // Blocks repeated clicks while a slide runs; Open and Close re-enable the button at
            // the end.
            openOrCloseButtonPanel.interactable = false;

            // Uses the state being switched to, since _isOpened changes only when the coroutine
            // finishes: opening shows the image upright and closing flips it vertically.
            openOrCloseButton_Image.localScale = (!_isOpened ? Vector3.one : new Vector3(1, -1, 1));

            if (_isOpened) { StartCoroutine(Close()); }
            else { StartCoroutine(Open()); }
        }

        public IEnumerator Open()
        {
            settingsPanel.gameObject.SetActive(true);

            float duration = 1;
            float time = 0;
            // Vector2.Lerp clamps its factor at 1, so the last step stops on the target. With 0.25
            // s frames the panel sits at 25, 50, 75 and then 100 percent of the way.
            while (time < duration)
            {
                time += Time.deltaTime;
                settingsPanel.anchoredPosition = Vector2.Lerp(closedAnchorPosition, openedAnchorPosition, time / duration);

                yield return new WaitForEndOfFrame();
            }

            settingsPanel.anchoredPosition = openedAnchorPosition;

            openOrCloseButtonPanel.interactable = true;

            _isOpened = true;
        }

        public IEnumerator Close()
        {
            float duration = 1;
            float time = 0;
            while (time < duration)
            {
                time += Time.deltaTime;
                settingsPanel.anchoredPosition = Vector2.Lerp(openedAnchorPosition, closedAnchorPosition, time / duration);

                yield return new WaitForEndOfFrame();
            }

            settingsPanel.anchoredPosition = closedAnchorPosition;

            openOrCloseButtonPanel.interactable = true;

            _isOpened = false;
            // The panel is deactivated only after the slide ends, so it stays visible during the
            // animation.
            settingsPanel.gameObject.SetActive(false);
        }
        #endregion
    }
}
