/*
 * Slides a panel between an open position at zero and a closed position offset by its negative
 * size, and swaps the open and closed icons. ToggleOpening starts one animation and ignores calls
 * while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.MovingPanel
{
    public class MP_MovingPanelScript : MonoBehaviour
    {
        public RectTransform Panel_main;
        public GameObject
            Image_opened,
            Image_closed;

        public bool opened = true;

        Coroutine c_MovePanel;

        public void Start()
        {
            Image_opened.SetActive(opened);
            Image_closed.SetActive(!opened);
            // The initial state is set instantly, without animation.
            Panel_main.anchoredPosition = !opened ? -Panel_main.sizeDelta : Vector2.zero;
        }

        public void ToggleOpening()
        {
            if (c_MovePanel == null)
            {
                c_MovePanel = StartCoroutine(_MovePanel(!opened));
            }
        }

        IEnumerator _MovePanel(bool opening)
        {
            float time = 0;
            Vector2
                from = !opening ? Vector2.zero : -Panel_main.sizeDelta,
                to = !opening ? -Panel_main.sizeDelta : Vector2.zero;

            while (time < 1f)
            {
                // Advances at five units per second, so the slide lasts about 0.2 s. Lerp clamps
                // t, so the last step lands exactly on the target.
                time += Time.deltaTime * 5;
                Panel_main.anchoredPosition = Vector2.Lerp(from, to, time);
                yield return new WaitForEndOfFrame();
            }
            Image_opened.SetActive(opening);
            Image_closed.SetActive(!opening);
            // The state and icons change only after the slide ends.
            opened = opening;
            c_MovePanel = null;
        }
    }
}
