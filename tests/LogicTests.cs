/*
 * Checks the rules behind the menu panels and the platform logic without any device attached.
 * Panel tests load scene 0, open the settings through clicks, play frames and read back components
 * found with FindObjectOfType; recording, developer options, the FPS text, folder browsing, the
 * panel slide and the emergency buttons are covered this way. The remaining tests call the pure
 * logic directly, tracing numbers through modifier clamping, lerping and factors, the mixing of
 * wanted, current and overriding modifiers, the XMODEM checksum and the position analysis.
 */
using System;
using System.IO;
using System.Linq;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The recorder and the panels of the Menu scene, and the MotionVR and StaticVR rules they rest on (no devices).</summary>
    public class LogicTests : WorldTest
    {
        /// <summary>
        /// Opens the settings panel on its Information tab; the final frame lets the tab become
        /// active, since FindObjectOfType only returns active objects.
        /// </summary>
        static InformationPanel_UIManager OpenInformationTab()
        {
            LoadScene(0);
            Player.Frame();
            Player.Act("click SettingsButton");
            Player.Act("click Header_Information");
            Player.Frame();
            return UnityEngine.Object.FindObjectOfType<InformationPanel_UIManager>();
        }

        /// <summary>
        /// Plays count frames of a fixed length, 1/60 s unless told otherwise.
        /// </summary>
        static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Player.Frame(deltaTime);
        }

        [Fact]
        public void RecordingWritesTheChosenColumnsARowAFrameAndTheSummary()
        {
            InformationPanel_UIManager information = OpenInformationTab();
            InformationPanel_SubUIManager recording = UnityEngine.Object.FindObjectOfType<InformationPanel_SubUIManager>();
            GameObject indicator = recording.RecordingPanel;
            Assert.False(recording.Text_Recording.gameObject.activeInHierarchy);
            // Raw and smoothed columns are switched on here, so the header must list both column
            // pairs and the motion data must read as disabled.
            Player.Act("type InputField_Path " + Dir);
            Player.Act("click Toggle_RecordRawData");
            Player.Act("click Toggle_RecordSmoothData");
            Player.Frame();
            Player.Act("click startRecordingButton");
            // Thirty frames of recording give thirty data rows, one a frame.
            Frames(30);
            Assert.True(indicator.activeSelf && information.Button_StopRecording.activeSelf);

            Player.Act("click Button_StopRecording");
            Player.Frame();
            Assert.False(indicator.activeSelf || information.Button_StopRecording.activeSelf || recording.Text_Recording.gameObject.activeInHierarchy);
            // Exactly one file has to match the name built from the scene name, today's date and a
            // suffix.
            string file = Assert.Single(Directory.GetFiles(Dir, "Record_Ski_" + DateTime.Now.ToString("yyyy_MM_dd") + "_*.csv"));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Extract from Solvira software : Ski", lines[2]);
            Assert.Equal(new[] { "Record StaticVR raw data = Enabled", "Record StaticVR smoothed data = Enabled", "Record MotionVR data = Disabled" }, lines.Skip(6).Take(3));
            Assert.Equal("Time elapsed;[StaticVR] Raw mediolateral axis;[StaticVR] Raw anterioposterior axis;" +
                "[StaticVR] Smoothed mediolateral axis;[StaticVR] Smoothed anterioposterior axis;", lines[10]);
            // Each row is an elapsed time with milliseconds followed by four zero values, as no
            // plate feeds any input.
            Assert.Equal(30, lines.Count(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\d+:\d+:\d+:\d{3};0;0;0;0;$")));
            // The four summary rows sit at indices 42 to 45 of the file, after the thirty rows,
            // and all read zero for the same reason.
            Assert.Equal(new[] { "Average;0;0;0;0;", "Amplitude;0;0;0;0;", "Length;0;0;0;0;", "Frequency;0;0;0;0;" }, lines.Skip(42).Take(4));
            Assert.Equal("End of recording.", lines[47]);
            Assert.False(DataRecorder.GetSingleton().IsRecording());
        }

        [Fact]
        public void DeveloperOptionsUnlockTheGraphicsAndPortStateToggles()
        {
            OpenInformationTab();
            // The graphics toggle is locked while developer options are off, so this click must
            // leave the stored flag false.
            Player.Act("click Toggle_DisplayGraphics");
            Assert.False(GlobalSettings.Instance.developerOption_GraphicsEnabled);

            Player.Act("click Toggle_EnableDeveloperOptions");
            Player.Frame();
            Player.Act("click Toggle_DisplayGraphics");
            Player.Act("click Header_StaticVR");
            Player.Frame();
            StaticVR_UIManager panel = UnityEngine.Object.FindObjectOfType<StaticVR_UIManager>();
            // With developer options on, only the option switched on shows: the graphics objects
            // appear and the port-state objects stay hidden.
            Assert.True(GlobalSettings.Instance.IsGraphicsEnabled());
            Assert.False(GlobalSettings.Instance.IsPortStatesEnabled());
            Assert.All(panel.graphicsGameObjects, g => Assert.True(g.activeSelf));
            Assert.All(panel.portStateGameObjects, g => Assert.False(g.activeSelf));

            Player.Act("click Header_Information");
            Player.Act("click Toggle_DisplayState");
            // Turning developer options off keeps both stored flags true, yet both Is…Enabled
            // checks return false and every graphics and port-state object is hidden, so each
            // check needs the developer options as well as its own flag.
            Player.Act("click Toggle_EnableDeveloperOptions");
            Player.Act("click Header_StaticVR");
            Player.Frame();
            Assert.True(GlobalSettings.Instance.developerOption_GraphicsEnabled && GlobalSettings.Instance.developerOption_PortStatesEnabled);
            Assert.False(GlobalSettings.Instance.IsGraphicsEnabled() || GlobalSettings.Instance.IsPortStatesEnabled());
            Assert.All(panel.graphicsGameObjects, g => Assert.False(g.activeSelf));
            Assert.All(panel.portStateGameObjects, g => Assert.False(g.activeSelf));
        }

        [Fact]
        public void ExecutionSpeedShowsTheFramesPerSecondColouredByValue()
        {
            UnityEngine.UI.Text text = OpenInformationTab().Text_ExecutionSpeed;
            // At 1/60 s frames the text shows 60 in red; 79 shows in orange and 89 in green, so
            // the colour bands change somewhere between 60 and 79 and between 79 and 89.
            Frames(10);
            Assert.Equal("Execution speed: <b><color=#c00000>60 FPS</color></b>", text.text);
            Frames(10, 1f / 80f);
            Assert.Equal("Execution speed: <b><color=#ff7d27>79 FPS</color></b>", text.text);
            Frames(10, 1f / 90f);
            Assert.Equal("Execution speed: <b><color=#22b14c>89 FPS</color></b>", text.text);
        }

        [Fact]
        public void BrowseSetsTheFolderChosenAndIgnoresOneThatDoesNotExist()
        {
            InformationPanel_UIManager information = OpenInformationTab();
            TextReader stdin = Console.In;
            try
            {
                // Browse takes its folder from standard input here; an existing folder is written
                // to the path field.
                Console.SetIn(new StringReader(Dir + "\n"));
                Player.Act("click Button_Browse");
                Assert.Equal(Dir, information.InputField_Path.text);

                // A folder that does not exist leaves the path field unchanged.
                Console.SetIn(new StringReader(Path.Combine(Dir, "missing") + "\n"));
                Player.Act("click Button_Browse");
                Assert.Equal(Dir, information.InputField_Path.text);
            }
            finally
            {
                // Restoring standard input keeps later tests from reading this test's answers.
                Console.SetIn(stdin);
            }
        }

        [Fact]
        public void SettingsPanelSlidesOpenThenClosedInOneSecond()
        {
            LoadScene(0);
            Player.Frame();
            MainPlatformPanel_UIManager main = UnityEngine.Object.FindObjectOfType<MainPlatformPanel_UIManager>();
            Assert.False(main.settingsPanel.gameObject.activeSelf);

            Player.Act("click SettingsButton");
            Assert.True(main.settingsPanel.gameObject.activeSelf);
            // The open and close button stays disabled while the panel slides, so a second click
            // cannot start another slide halfway.
            Assert.False(main.openOrCloseButtonPanel.interactable);
            Run(0.5f);
            // Halfway through the one-second slide the panel is between its start and zero, and
            // after 1.1 s it rests at zero.
            Assert.InRange(main.settingsPanel.anchoredPosition.x, 400f, 800f);
            Run(0.6f);
            Assert.Equal(Vector2.zero, main.settingsPanel.anchoredPosition);
            Assert.True(main.openOrCloseButtonPanel.interactable);

            Player.Act("click SettingsButton");
            Run(1.1f);
            Assert.False(main.settingsPanel.gameObject.activeSelf);
            // Once closed, the panel rests at an offset equal to its own size and is deactivated.
            Assert.Equal(main.settingsPanel.sizeDelta, main.settingsPanel.anchoredPosition);
            Assert.True(main.openOrCloseButtonPanel.interactable);
        }

        [Fact]
        public void ModifiersClampLerpInvertAndTakeTheFactorOfTheirDirection()
        {
            // The constructor clamps each value to [-1, 1]: 2 becomes 1 and -3 becomes -1, while
            // 0.5 stays.
            LogicalModifiers modifiers = new LogicalModifiers(2f, -3f, 0.5f);
            Assert.Equal(new[] { 1f, -1f, 0.5f }, new[] { modifiers.Pitch, modifiers.Roll, modifiers.Heave });
            // Writing -7 to heave reads back as -1 through Heave, so the clamp also holds for
            // values written after construction.
            modifiers.heave = -7f;
            Assert.Equal(-1f, modifiers.Heave);

            // Halfway from (0, 0, -1) to (1, -1, 1) gives (0.5, -0.5, 0); a t of 3 still gives a
            // pitch of 1, not 3.
            LogicalModifiers half = LogicalModifiers.Lerp(new LogicalModifiers(0f, 0f, -1f), new LogicalModifiers(1f, -1f, 1f), 0.5f);
            Assert.Equal(new[] { 0.5f, -0.5f, 0f }, new[] { half.Pitch, half.Roll, half.Heave });
            Assert.Equal(1f, LogicalModifiers.Lerp(LogicalModifiers.Zero, new LogicalModifiers(1f, 0f, 0f), 3f).Pitch);

            // InvertedRoll returns a new value with the roll negated and leaves half unchanged.
            LogicalModifiers inverted = half.InvertedRoll();
            Assert.Equal(new[] { 0.5f, 0.5f, 0f }, new[] { inverted.Pitch, inverted.Roll, inverted.Heave });
            Assert.Equal(-0.5f, half.Roll);

            // Each sign picks its own factor: a pitch of 1 × Front 0.5 = 0.5, a roll of -1 × Left
            // 0.2 = -0.2 and a heave of -1 × Down 0.6 = -0.6; the opposite signs take Rear 0.25,
            // Right 0.8 and Up 0.3.
            MotionVR_Factors factors = new MotionVR_Factors { Factor_Front = 0.5f, Factor_Rear = 0.25f, Factor_Left = 0.2f, Factor_Right = 0.8f, Factor_Up = 0.3f, Factor_Down = 0.6f };
            LogicalModifiers forward = MotionVR_Utility.ApplyFactorsToLogicalModifiers(new LogicalModifiers(1f, -1f, -1f), factors);
            Assert.Equal(new[] { 0.5f, -0.2f, -0.6f }, new[] { forward.Pitch, forward.Roll, forward.Heave });
            LogicalModifiers backward = MotionVR_Utility.ApplyFactorsToLogicalModifiers(new LogicalModifiers(-1f, 1f, 1f), factors);
            Assert.Equal(new[] { -0.25f, 0.8f, 0.3f }, new[] { backward.Pitch, backward.Roll, backward.Heave });
            // Without factors the result is zero.
            Assert.Equal(0f, MotionVR_Utility.ApplyFactorsToLogicalModifiers(new LogicalModifiers(1f, 1f, 1f), null).Pitch);
        }

        [Fact]
        public void MixedModifiersFollowEmergencyOverrideManualAndFlexibleMode()
        {
            LoadScene(0);
            Player.Frame();
            // Every factor is 0.5, so a factored value is half the wanted one.
            MotionVR_Manager.instance.motionVR_Factors = new MotionVR_Factors { Factor_Front = 0.5f, Factor_Rear = 0.5f, Factor_Left = 0.5f, Factor_Right = 0.5f, Factor_Up = 0.5f, Factor_Down = 0.5f };
            LogicalModifiers current = new LogicalModifiers(0.1f, 0.2f, 0.3f);
            LogicalModifiers overrided = new LogicalModifiers(-0.1f, -0.2f, -0.3f);
            // A fresh wanted value is built on each call, so whatever the method does to it
            // through ref cannot carry over into the next case.
            Func<bool, bool, bool, bool, bool, bool, bool, bool, LogicalModifiers> mixed = (initialized, emergency, overriding, flexible, manual, factorsOnFlexibleOnly, mixAP, mixML) =>
            {
                LogicalModifiers wanted = new LogicalModifiers(0.8f, -0.4f, 0.2f);
                return MotionVR_Utility.GetLogicalModifiersMixed(initialized, emergency, overriding, flexible, manual, current, overrided, ref wanted, factorsOnFlexibleOnly, mixAP, 0.25f, mixML, 0.5f);
            };
            // Rounding to five places keeps float noise out of the comparisons.
            Func<LogicalModifiers, double[]> values = m => new[] { Math.Round(m.Pitch, 5), Math.Round(m.Roll, 5), Math.Round(m.Heave, 5) };

            // Nothing is produced before initialisation.
            Assert.Null(mixed(false, false, false, false, false, false, false, false));
            // An emergency stop returns the current modifiers themselves, ahead of both the
            // override and the manual input.
            Assert.Same(current, mixed(true, true, true, false, true, false, false, false));
            LogicalModifiers wantedNow = new LogicalModifiers(1f, 1f, 1f);
            // In an emergency with no current modifiers the result is all zero.
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, values(MotionVR_Utility.GetLogicalModifiersMixed(true, true, false, false, false, null, null, ref wantedNow, false, false, 0f, false, 0f)));
            // Without an emergency, an override returns the overriding instance itself.
            Assert.Same(overrided, mixed(true, false, true, false, true, false, false, false));
            Player.Act("hold UpArrow");
            Player.Act("hold LeftArrow");
            // Manual mode reads the arrows: Up gives a pitch of 1 and Left a roll of -1, halved by
            // the factors to 0.5 and -0.5, with no heave.
            Assert.Equal(new[] { 0.5, -0.5, 0.0 }, values(mixed(true, false, false, true, true, false, false, false)));
            Player.Act("release UpArrow");
            Player.Act("release LeftArrow");

            // Outside flexible mode the wanted (0.8, -0.4, 0.2) is halved by the factors to (0.4,
            // -0.2, 0.1).
            Assert.Equal(new[] { 0.4, -0.2, 0.1 }, values(mixed(true, false, false, false, false, false, false, false)));
            // When factors apply to flexible mode only, the wanted values pass through unchanged
            // outside it.
            Assert.Equal(new[] { 0.8, -0.4, 0.2 }, values(mixed(true, false, false, false, false, true, false, false)));
            // In flexible mode a mixed axis is scaled by one minus its mix: pitch 0.4 × (1 - 0.25)
            // = 0.3 and roll -0.2 × (1 - 0.5) = -0.1, while heave keeps 0.1.
            Assert.Equal(new[] { 0.3, -0.1, 0.1 }, values(mixed(true, false, false, true, false, false, true, true)));
            // Mixing pitch alone scales only the pitch; the roll keeps its factored -0.2.
            Assert.Equal(new[] { 0.3, -0.2, 0.1 }, values(mixed(true, false, false, true, false, false, true, false)));
            Assert.Equal(new[] { 0.4, -0.1, 0.1 }, values(mixed(true, false, false, true, false, false, false, true)));
            // Flexible mode with neither axis mixed gives all zero.
            Assert.Equal(new[] { 0.0, 0.0, 0.0 }, values(mixed(true, false, false, true, false, false, false, false)));
        }

        [Fact]
        public void P5MPChecksumIsCrc16Xmodem()
        {
            // The space-separated hex bytes of the standard check string give the well-known
            // XMODEM check value 31C3.
            Assert.Equal("31C3", MotionVR_System_P5MP.Get_CRC_16_CCITT_XMODEM("31 32 33 34 35 36 37 38 39"));
            // No bytes leave the XMODEM start value of zero.
            Assert.Equal("0000", MotionVR_System_P5MP.Get_CRC_16_CCITT_XMODEM(""));
        }

        [Fact]
        public void EmergencyStopHoldsThePlatformUntilReleased()
        {
            LoadScene(0);
            Player.Frame();
            EmergencyButtons_UIManager emergency = UnityEngine.Object.FindObjectOfType<EmergencyButtons_UIManager>();
            Player.Act("click EmergencyStop");
            Player.Frame();
            // The stop swaps the stop button for the restart button and shows the emergency panel;
            // the release swaps them back and hides the panel and its pop-up.
            Assert.True(MotionVR_Manager.instance.isInEmergencyStop);
            Assert.False(emergency.emergencyStopButtons[0].gameObject.activeSelf);
            Assert.True(emergency.restartButtons[0].gameObject.activeSelf && emergency.emergencyPanelContent.gameObject.activeInHierarchy);

            Player.Act("click EmergencyRelease");
            Player.Frame();
            Assert.False(MotionVR_Manager.instance.isInEmergencyStop);
            Assert.True(emergency.emergencyStopButtons[0].gameObject.activeSelf);
            Assert.False(emergency.restartButtons[0].gameObject.activeSelf || emergency.emergencyPopUp.activeSelf || emergency.emergencyPanelContent.gameObject.activeInHierarchy);
        }

        [Fact]
        public void FactorSlidersShowTheFactorsTheAmplitudeSliderSets()
        {
            LoadScene(0);
            Player.Frame();
            Player.Act("click SettingsButton");
            Player.Act("click Header_MotionVR");
            Player.Frame();
            MotionVR_UI_FactorSettings sliders = UnityEngine.Object.FindObjectOfType<MotionVR_UI_FactorSettings>();
            // One amplitude value sets all six direction factors, and each factor slider shows it
            // as its normalised value.
            Player.Act("slide AmplitudeSlider 0.3");
            Assert.All(new[] { sliders.Slider_Factor_Front, sliders.Slider_Factor_Rear, sliders.Slider_Factor_Left, sliders.Slider_Factor_Right, sliders.Slider_Factor_Up, sliders.Slider_Factor_Down },
                s => Assert.Equal(0.3f, s.normalizedValue, 5));
        }

        [Fact]
        public void AnalysisAveragesMeasuresAmplitudeAndSmoothedLengthThenResets()
        {
            StaticVR_Analysis analysis = new StaticVR_Analysis();
            analysis.AddNewPosition(new Vector2(0.3f, 0.6f));
            analysis.AddNewPosition(new Vector2(0.9f, 0f));
            analysis.AddNewPosition(new Vector2(0.9f, 0f));
            // The mean of 0.3, 0.9 and 0.9 is 0.7 and of 0.6, 0 and 0 is 0.2; the amplitude is the
            // spread between extremes, 0.9 - 0.3 = 0.6 and 0.6 - 0 = 0.6.
            Assert.Equal(0.7f, analysis.averagePosition.x, 5);
            Assert.Equal(0.2f, analysis.averagePosition.y, 5);
            Assert.Equal(0.6f, analysis.movementAmplitude.x, 5);
            Assert.Equal(0.6f, analysis.movementAmplitude.y, 5);
            // The raw path from (0.3, 0.6) to (0.9, 0) is 0.6√2, and the expected length is the
            // shorter 0.5√2 measured on the smoothed positions.
            Assert.Equal(0.5f * Math.Sqrt(2), analysis.movementLength, 5);
            analysis.AddNewPosition(new Vector2(0f, 1f));
            analysis.AddNewPosition(new Vector2(1f, 0f));
            // Going to (0, 1) and then to (1, 0) turns the motion back on both axes, so both
            // frequencies rise above zero.
            Assert.True(analysis.movementFrequency.x > 0 && analysis.movementFrequency.y > 0, "The smoothed moves turned back twice");

            // Reset clears the average, amplitude and length.
            analysis.Reset();
            Assert.Equal(Vector2.zero, analysis.averagePosition);
            Assert.Equal(Vector2.zero, analysis.movementAmplitude);
            Assert.Equal(0f, analysis.movementLength);
            // After a reset, a single position is its own average and yields no amplitude, length
            // or frequency.
            analysis.AddNewPosition(new Vector2(-0.5f, 0.25f));
            Assert.Equal(new Vector2(-0.5f, 0.25f), analysis.averagePosition);
            Assert.Equal(Vector2.zero, analysis.movementAmplitude);
            Assert.Equal(0f, analysis.movementLength);
            Assert.Equal(Vector2.zero, analysis.movementFrequency);
        }
    }
}
