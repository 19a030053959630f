/*
 * Runs a countdown before the exercise when "--autostart" is on the command line and
 * AutoStartEnabled is set. The number after the flag sets the delay in seconds. The wait canvas
 * shows the seconds left and a fill gauge, and the start button is invoked when time runs out.
 * Clicking the button sets _startTriggered, which ends the countdown and hides the canvas.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatientManager_AutoStart_Exercice : MonoBehaviour
{
    public bool AutoStartEnabled = false;
    private static bool arg_autostart = false;
    public bool simulateGPV3;
    public Button startButton;
    private static float arg_autostartTimer;

    [Header("Wait canvas")]
    public GameObject canvas;
    public Text timeBeforeStartText;
    public Image timerClockwise;


    bool _startTriggered = false;
    float _elapsedTime = 0;

    void Start()
    {
        canvas.SetActive(false);

        arg_autostart = Environment.GetCommandLineArgs().ToList().Contains("--autostart");
        // Add a new listener to the button click event
        if (startButton != null)
            startButton.onClick.AddListener(() => {
                _startTriggered = true;
                canvas.SetActive(false);
            });

        if (arg_autostart && AutoStartEnabled)
        {
            // Parse le timer :
            var index = Environment.GetCommandLineArgs().ToList().IndexOf("--autostart");
            if (index >= 0)
            {
                if (index+1 < Environment.GetCommandLineArgs().Length)
                {
                    // index + 1 -> timer
                    var strArg = Environment.GetCommandLineArgs()[index + 1];

                    // If the next argument is not an integer, the static timer keeps its earlier
                    // value, which starts at 0.
                    if (Int32.TryParse(strArg, out int iArg))
                    {
                        arg_autostartTimer = iArg;
                    }
                    Debug.Log("Autostart timer set to "+arg_autostartTimer);
                }
            }

            // With a timer of 0 the canvas stays hidden, and the first Update invokes the start at
            // once because 0 >= 0.
            if (arg_autostartTimer > 0)
            {
                canvas.SetActive(true);
            }
            else
            {
                canvas.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        

        if (arg_autostart && AutoStartEnabled)
        {
            if (!_startTriggered)
            {
                // The invoke goes through the listener added in Start, which sets _startTriggered
                // so this fires once.
                if (_elapsedTime >= arg_autostartTimer)
                {
                    Debug.Log("Autostart triggered !");
                    startButton.onClick.Invoke();
                }

                // The remaining seconds are split into a large whole part and a small tenths
                // digit. For example, 8.17 shows "8" then ",1".
                var time = Mathf.Max(arg_autostartTimer - (_elapsedTime), 0);

                // Text UI formatting (ex: 8,1)
                timeBeforeStartText.text = $"<size=200>{Mathf.Floor(time).ToString("F0")}</size>" +
                                          $"<size=50>,{((int)((time - Mathf.Floor(time)) * 10)).ToString("D1")}</size>";
                // This guard skips the gauge when the timer is 0, which would mean dividing by
                // zero.
                if (arg_autostartTimer != 0)
                    timerClockwise.fillAmount = _elapsedTime / arg_autostartTimer;
                _elapsedTime += Time.deltaTime;
            }

        }

    }
}
