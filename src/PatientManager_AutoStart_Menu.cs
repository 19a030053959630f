/*
 * Skips the menu when "--gpv3" is on the command line and SkipMenuEnabled is set. The component's
 * Image covers the menu while it waits. After WaitFrameCount frames it invokes the start button
 * and each active button in startButtonList. The Image is turned off in Start when no skip is
 * needed.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PatientManager_AutoStart_Menu : MonoBehaviour
{


    public bool debug_simulateGPv3Args;
    public Button startButton;
    private Image _autoStartImage;
    private static bool arg_gpv3 = false;
    public bool SkipMenuEnabled = true;
    public int WaitFrameCount = 3;
    public List<Button> startButtonList = new List<Button>();


    bool _startTriggered = false;

    int _frameCount = 0;



    void Awake()
    {
        _autoStartImage = this.GetComponent<Image>();

        if (_autoStartImage != null)
        {
            // The covering Image is shown from Awake so the menu is hidden before the skip
            // decision in Start.
            _autoStartImage.enabled = true;
        }

        // Add a new listener to the button click event
        if (startButton)
            startButton.onClick.AddListener(() => {
                _startTriggered = true;
            });

        foreach (Button button in startButtonList)
        {
            // Only buttons active at Awake get the listener that sets _startTriggered.
            if (button != null && button.gameObject.activeInHierarchy)
                button.onClick.AddListener(() => {
                    _startTriggered = true;
                });
        }
    }

    void Start()
    {
        arg_gpv3 = Environment.GetCommandLineArgs().ToList().Contains("--gpv3");
        if (arg_gpv3 && SkipMenuEnabled)
        {
            Debug.Log("Skip menu required.");
        }
        else
        {
            if (_autoStartImage != null)
            {
                _autoStartImage.enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {


        if (!_startTriggered && arg_gpv3 && SkipMenuEnabled)
        {
            // Frames are counted until WaitFrameCount (3 by default). After that, the buttons are
            // invoked on every frame until a listener sets _startTriggered.
            if (_frameCount >= WaitFrameCount)
            {
                Debug.Log("[GPV3] Menu : AutoStart triggered");
                if (startButton != null && startButton.gameObject.activeInHierarchy)
                    startButton.onClick.Invoke();

                foreach (Button button in startButtonList)
                {
                    if (button != null && button.gameObject.activeInHierarchy)
                        button.onClick.Invoke();
                }
            }
            else
            {
                _frameCount++;
            }

        }
    }
}
