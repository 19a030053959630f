/*
 * Shows the frame rate as colour-coded text and lets a key show or hide the panel's children. On
 * the first frame, Update starts a single refresh coroutine, which rewrites the text every half
 * second of real time. The key handler flips the shared visibility flag and applies it to every
 * child.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.FPSCounter
{
    public class FPSCounterPanel : MonoBehaviour
    {
        public Text TextValue;

        public KeyCode showHidePanel = KeyCode.F;
        bool _currentState = false;

        Coroutine C_UpdateValue;

        /// <summary>
        /// Children start hidden because the flag starts false.
        /// </summary>
        void Start()
        {
            foreach (Transform go in transform)
            {
                go.gameObject.SetActive(_currentState);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (C_UpdateValue == null)
            {
                // The null check starts the endless loop once; later frames only handle the toggle
                // key.
                C_UpdateValue = StartCoroutine(_UpdateValue());
            }

            if (Input.GetKeyDown(showHidePanel))
            {
                _currentState = !_currentState;

                foreach (Transform go in transform)
                {
                    go.gameObject.SetActive(_currentState);
                }
            }
        }

        IEnumerator _UpdateValue()
        {
            float FPS = 0f;
            float TargetFPS = 90f;
            while (true)
            {
                FPS = 1f / Time.smoothDeltaTime;

                // Above half the target the colour blends from orange to green, and below it from
                // red to orange. At 90 FPS, t = 2*(90/90-0.5) = 1, which gives green. At 30 FPS, t
                // = 2*(30/90) ≈ 0.67 of the way toward orange. Lerp clamps t, so anything above 90
                // stays green.
                Color color = FPS >= 0.5f * TargetFPS ? Color.Lerp(new Color(1f, 0.5f, 0f), Color.green, 2 * (FPS / TargetFPS - 0.5f)) : Color.Lerp(Color.red, new Color(1f, 0.5f, 0f), 2 * (FPS / TargetFPS));

                TextValue.text = "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + FPS.ToString("F0") + "</color>";
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }
    }
}
