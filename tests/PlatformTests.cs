/*
 * Runs the menu and ski scene against force plates on serial ports and a P5MP motion platform on a
 * COM index, all driven from the test, and checks what the StaticVR and MotionVR managers and
 * panels make of their data. The plates or platform are created before scene 0 loads. The tests
 * wait with RunUntil for the reading state or for a total weight before asserting. Loads are set
 * per corner through SetLoads, and settings files are written into DataFolder beforehand where a
 * test needs a model, saved port names or the P5MP type. Each test that loads the scene ends with
 * Quit.
 */
using System;
using System.IO;
using System.Linq;
using Devices;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The skier, the StaticVR panel and settings, and the P5MP, with the device stand-ins.</summary>
    public class PlatformTests : WorldTest
    {
        /// <summary>
        /// Shortcut to the StaticVR manager's input, from which the tests read weights, percentages
        /// and axes.
        /// </summary>
        static StaticVR_Inputs Plates { get { return StaticVR_Manager.Input; } }

        /// <summary>
        /// Builds a plate on the first port when left is true and on the second otherwise. Loads
        /// are given rear-left, rear-right, front-right, front-left, which is not the order
        /// TickInformation lists its corners in. With start false the plate stays unstarted until
        /// the test calls Start, so the scene can be seen before any data arrives.
        /// </summary>
        static ForcePlate Plate(bool left, double rearLeft, double rearRight, double frontRight, double frontLeft, bool start = true)
        {
            ForcePlate plate = new ForcePlate(left ? "/dev/ttyUSB0" : "/dev/ttyUSB1", left);
            plate.SetLoads(rearLeft, rearRight, frontRight, frontLeft);
            if (start) plate.Start();
            return plate;
        }

        /// <summary>
        /// Most waits combine this with a weight check so they also wait for freshly set loads to
        /// come through.
        /// </summary>
        static bool Reading()
        {
            return StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.AllPlatformsReading;
        }

        /// <summary>
        /// Gives an empty string before any cylinder values exist, so waits can compare against a
        /// string like "40959 40959 40959 40959" without a null check.
        /// </summary>
        static string Cylinders(P5MPPlatform platform)
        {
            return platform.LastCylinders == null ? "" : string.Join(" ", platform.LastCylinders);
        }

        /// <summary>
        /// Writes a MotionVR settings file with platform type 4 and the given COM index, so the
        /// scene loaded afterwards drives the P5MP that the test opens on that same index.
        /// </summary>
        void UseP5MP(int com)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "MotionVR.settings"), "{\"platformType\":4,\"COMIndex\":" + com + "}");
        }

        /// <summary>
        /// Runs up to 400 frames for the quit to finish, which leaves time for the work done on
        /// quitting, such as saving the port names checked below; it returns without error if the
        /// limit is reached.
        /// </summary>
        static void Quit()
        {
            Player.Act("quit");
            for (int i = 0; i < 400 && !Player.HasQuit; i++) Player.Frame();
        }

        /// <summary>
        /// Quit runs here only when the test did not reach its own, so a passing test does not quit
        /// twice.
        /// </summary>
        public override void Dispose()
        {
            // After a failed check too: no port or thread of this world may reach into the next test.
            if (!Player.HasQuit) Quit();
            base.Dispose();
        }

        [Fact]
        public void LeaningForwardSkisDownTheSlopeAndLeaningRightSteersRight()
        {
            // Both plates carry an even 10 kg on each corner, 40 kg per plate.
            using (ForcePlate left = Plate(true, 10, 10, 10, 10))
            using (ForcePlate right = Plate(false, 10, 10, 10, 10))
            {
                LoadScene(0);
                RunUntil(Reading);
                // The first StartButton click leaves the menu for the ski scene, and the second,
                // 0.1 s later, starts the run.
                Player.Act("click StartButton");
                Run(0.1f);
                InputManager skier = InputManager.instance;
                TOD_Animation wind = UnityEngine.Object.FindObjectOfType<TOD_Animation>();
                Player.Act("click StartButton");

                // Putting 25 kg on each front corner and 5 kg on each rear corner of both plates
                // leans the skier forward, and the wait lets the axis climb past 0.666.
                left.SetLoads(5, 5, 25, 25);
                right.SetLoads(5, 5, 25, 25);
                RunUntil(() => skier.YAxis > 0.666f);
                // From here, half a second of skiing must carry the camera 2.5 to 3.5 units toward
                // -x, down the slope, with z unchanged.
                Vector3 start = skier.Cam.transform.position;
                Run(0.5f);
                // The skier's axes equal the plates' axis read with true, so the InputManager
                // passes that reading through unchanged.
                Assert.Equal(Plates.GetAxis(true), new Vector2(skier.XAxis, skier.YAxis));
                Assert.InRange(start.x - skier.Cam.transform.position.x, 2.5f, 3.5f);
                Assert.InRange(skier.Cam.transform.position.z - start.z, -0.1f, 0.1f);
                Assert.InRange(skier.ComputedVerticalSpeed, 0.6f, 0.7f);
                // Wind follows speed as speed × 5 + 8: a speed of 0.65 gives 0.65 × 5 + 8 = 11.25,
                // and standing still gives the 8 checked after leaning back.
                Assert.Equal(skier.ComputedVerticalSpeed * 5 + 8, wind.WindSpeed, 4);
                MotionVR_Utility.PitchAndRollFromTransform(skier.Cam.transform, out float pitch, out float roll);
                // Pitch is the speed scaled by MaxPitch, to one decimal place, and roll stays at
                // zero while neither side carries more load.
                Assert.Equal(skier.ComputedVerticalSpeed * skier.MaxPitch, pitch, 1);
                Assert.Equal(0f, roll, 1);

                // Leaning back, with 25 kg on each rear corner, drives the axis below -0.6, and
                // the speed then drops to zero instead of going negative.
                left.SetLoads(25, 25, 5, 5);
                right.SetLoads(25, 25, 5, 5);
                RunUntil(() => skier.YAxis < -0.6f);
                Assert.Equal(0f, skier.ComputedVerticalSpeed);
                Assert.Equal(8f, wind.WindSpeed);

                // With 20 kg on the left and 100 kg on the right, the weight shifts right and
                // XAxis passes 0.3.
                left.SetLoads(5, 5, 5, 5);
                right.SetLoads(25, 25, 25, 25);
                RunUntil(() => skier.XAxis > 0.3f);
                start = skier.Cam.transform.position;
                Run(0.5f);
                Assert.True(skier.Cam.transform.position.z > start.z + 0.5f, "More load on the right plate moves the skier to +z");
                MotionVR_Utility.PitchAndRollFromTransform(skier.Cam.transform, out pitch, out roll);
                // Roll is XAxis scaled by MaxRoll, and the camera's local yaw reads 270 degrees
                // during the turn.
                Assert.Equal(skier.XAxis * skier.MaxRoll, roll, 1);
                Assert.True(roll > 3f, "Steering right rolls the camera into the turn, right side down");
                Assert.Equal(270f, skier.Cam.transform.localEulerAngles.y, 1);
                Quit();
            }
        }

        [Fact]
        public void StaticVRPanelShowsWeightsStatePortsAndPopUpsAndItsSlidersSetSmoothingAndSensitivity()
        {
            // The plates are built unstarted: the left carries 1 kg in all, and the right 3 kg
            // with 1.25 kg on each front corner. This lets the panel be seen disconnected before
            // they start.
            using (ForcePlate left = Plate(true, 0.25, 0.25, 0.25, 0.25, false))
            using (ForcePlate right = Plate(false, 0.25, 0.25, 1.25, 1.25, false))
            {
                LoadScene(0);
                Player.Frame();
                Player.Act("click SettingsButton");
                Run(0.1f);
                StaticVR_UIManager panel = UnityEngine.Object.FindObjectOfType<StaticVR_UIManager>();
                Assert.True(panel.PopUpDisconnected.activeSelf && UnityEngine.Object.FindObjectOfType<MotionVR_UIManager>() == null, "The settings open on the StaticVR tab alone");

                left.Start();
                right.Start();
                // Starting the plates ends the disconnection, and the wait is for the 4 kg total,
                // 1 + 3, read with false.
                RunUntil(() => Reading() && Math.Abs(Plates.GetTotalWeight(false) - 4f) < 0.01f);
                Player.Frame();
                Assert.False(panel.PopUpDisconnected.activeSelf || panel.Text_PopUpDisconnedtedLabel.gameObject.activeInHierarchy);
                Assert.True(panel.PopUpTare.activeSelf, "4 kg in all is an inconsistent weight");
                // With only 4 kg in all, the right percentage and the axis stay at zero, though
                // the right weight still shows 3.0 kg.
                Assert.Equal(0f, Plates.GetRightPercentage(false));
                Assert.Equal(Vector2.zero, Plates.GetAxis(false));
                RunUntil(() => panel.Text_RightWeight.text == "3.0\n0.0%");
                StaticVR_SubUIManager subPanel = UnityEngine.Object.FindObjectOfType<StaticVR_SubUIManager>();
                subPanel.isVisible = false;
                Player.Frame();
                subPanel.isVisible = true;

                // 20 kg on the left and 80 kg on the right make the 100 kg total, shown as 20.0
                // and 80.0 kg and the same numbers as percentages.
                left.SetLoads(5, 5, 5, 5);
                right.SetLoads(20, 20, 20, 20);
                RunUntil(() => panel.Text_TotalWeight.text == "Total weight:\n100.0kg");
                Assert.False(panel.PopUpTare.activeSelf || panel.Text_PopUpTareLabel.gameObject.activeInHierarchy);
                Assert.Equal("20.0\n20.0%", panel.Text_LeftWeight.text);
                Assert.Equal("80.0\n80.0%", panel.Text_RightWeight.text);
                Assert.Equal("State: Running", panel.TextPlatformState.text);
                RunUntil(() => subPanel.Text_TotalWeight.text == "Total weight:\n100.0kg");

                // Developer options are switched on from the Information tab, but the ports text
                // stays hidden until DisplayState is also toggled; the StaticVR tab then lists
                // each port's state.
                Player.Act("click Header_Information");
                Player.Act("click Toggle_EnableDeveloperOptions");
                Player.Frame();
                Assert.False(panel.Text_PortsState.gameObject.activeSelf);
                Player.Act("click Toggle_DisplayState");
                Player.Act("click Header_StaticVR");
                RunUntil(() => panel.Text_PortsState.text.Contains(" - /dev/ttyUSB1: Right platform found!\n"));

                // With 20 kg left and 80 kg right, the axis x settles between 0.3 and 0.45 before
                // the sensitivity is changed.
                RunUntil(() => Math.Abs(Plates.GetTotalWeight(true) - 100f) < 0.01f);
                float axis = Plates.GetAxis(true).x;
                Assert.InRange(axis, 0.3f, 0.45f);
                // Sensitivity 2 doubles the axis. At 3, three times an axis of about 0.4 would be
                // 1.2, and the check expects exactly 1.
                Player.Act("slide Slider_Sensitivity 2");
                Assert.Equal(2f, StaticVR_Manager.instance.sensitivity);
                Assert.Equal(2 * axis, Plates.GetAxis(true).x, 4);
                Player.Act("slide Slider_Sensitivity 3");
                Assert.Equal(1f, Plates.GetAxis(true).x);
                // The smoothness slider writes its value straight into the manager's
                // smoothingTime.
                Player.Act("slide Slider_Smoothness 1.5");
                Assert.Equal(1.5f, StaticVR_Manager.instance.smoothingTime);
                Quit();
            }
        }

        [Fact]
        public void TheTareIsLoadedBackFromTheTareFile()
        {
            Directory.CreateDirectory(DataFolder);
            Directory.CreateDirectory("C:/Solvira/Settings");
            // Left 40 kg and right 80 kg, so the wait is for the 120 kg total.
            using (ForcePlate left = Plate(true, 10, 10, 10, 10))
            using (ForcePlate right = Plate(false, 20, 20, 20, 20))
            {
                LoadScene(0);
                RunUntil(() => Reading() && Math.Abs(Plates.GetTotalWeight(true) - 120f) < 0.01f);
                Player.Act("click SettingsButton");
                // The tare takes the current loads as the baseline, so the total falls to about
                // zero.
                Player.Act("click TareButton");
                RunUntil(() => Math.Abs(Plates.GetTotalWeight(true)) < 0.5f);

                // Reloading the user settings from file shows the tare was saved: the right
                // baseline's front-left corner holds the 20 kg that sat there, and the total stays
                // near zero with the reloaded baseline.
                StaticVR_Manager.instance.userSettings = StaticVR_UserSettings.LoadUserSettings();
                Assert.Equal(20f, StaticVR_Manager.GetUserSettings().RightBaseline.value_FrontLeft, 2);
                Assert.InRange(Plates.GetTotalWeight(false), -0.5f, 0.5f);
                Quit();
            }
        }

        [Fact]
        public void PlatformModelComesFromItsSettingsFileAndThePortNamesAreKeptForTheNextStart()
        {
            Directory.CreateDirectory(DataFolder);
            string modelFile = Path.Combine(DataFolder, "StaticVRModel.settings");
            // The model file names the MotionVR model, which the scene reads as it loads.
            File.WriteAllText(modelFile, "motionvr");
            using (ForcePlate left = Plate(true, 10, 10, 12, 12))
            using (ForcePlate right = Plate(false, 12, 12, 12, 12))
            {
                LoadScene(0);
                Assert.Equal(Model.MotionVR, StaticVR_Manager.instance.CurrentPlatformModel);
                // 44 kg on the left (10 + 10 + 12 + 12) and 48 kg on the right give 92 kg; the
                // axis values expected with these loads are those of the MotionVR model.
                RunUntil(() => Reading() && Math.Abs(Plates.GetTotalWeight(false) - 92f) < 0.01f);
                Vector2 axis = Plates.GetAxis(false);
                Assert.Equal(0.0428f, axis.x, 3);
                Assert.Equal(0.0621f, axis.y, 3);

                // LoadStaticVRModel reads the file again on each call: staticvr_v3 selects
                // StaticVR_3, and with the file gone the model falls back to StaticVR and the file
                // is written anew with staticvr.
                File.WriteAllText(modelFile, "staticvr_v3");
                StaticVR_Manager.instance.LoadStaticVRModel();
                Assert.Equal(Model.StaticVR_3, StaticVR_Manager.instance.CurrentPlatformModel);
                File.Delete(modelFile);
                StaticVR_Manager.instance.LoadStaticVRModel();
                Assert.Equal(Model.StaticVR, StaticVR_Manager.instance.CurrentPlatformModel);
                Assert.Equal("staticvr", File.ReadAllText(modelFile));

                // Waiting until the right port name is known before quitting ensures the settings
                // written at quit hold both names.
                RunUntil(() => StaticVR_Manager.GetUserSettings().rightCOMPortName != "");
                Quit();
                Assert.True(Player.HasQuit);
                Assert.Contains("\"leftCOMPortName\":\"/dev/ttyUSB0\",\"rightCOMPortName\":\"/dev/ttyUSB1\"", File.ReadAllText(Path.Combine(DataFolder, "StaticVR.settings")));
                Assert.Equal("/dev/ttyUSB1", StaticVR_UserSettings.LoadUserSettings().rightCOMPortName);
            }
        }

        [Fact]
        public void SavedPortNamesAreReadFirstAndTheOtherPortsAreClosed()
        {
            Directory.CreateDirectory(DataFolder);
            // The saved settings name the ports of the left and right plates, while a third plate
            // answers on a further port.
            File.WriteAllText(Path.Combine(DataFolder, "StaticVR.settings"), "{\"leftCOMPortName\":\"/dev/ttyUSB0\",\"rightCOMPortName\":\"/dev/ttyUSB1\"}");
            using (ForcePlate left = Plate(true, 10, 10, 10, 10))
            using (ForcePlate right = Plate(false, 10, 10, 10, 10))
            using (ForcePlate other = new ForcePlate("/dev/ttyUSB2", true, "0002"))
            {
                other.Start();
                LoadScene(0);
                // Once the saved ports are reading, the other port's state reads Cancelled!.
                RunUntil(() => Reading() && StaticVR_Manager.instance.portsState.ContainsValue("Cancelled!"));
                Assert.Equal("Cancelled!", StaticVR_Manager.instance.portsState["/dev/ttyUSB2"]);
                Quit();
            }
        }

        [Fact]
        public void AFrameDecodesIntoItsFourCornersAndTicksAddSubtractAndScaleCornerByCorner()
        {
            // Lists a tick's corners as front-left, front-right, rear-left, rear-right, the order
            // every expected array below uses.
            Func<TickInformation, float[]> corners = t => new[] { t.value_FrontLeft, t.value_FrontRight, t.value_RearLeft, t.value_RearRight };
            TickInformation tick = new TickInformation("FF FF FE 00 01 00 27 10 00 4E 20 00 75 30 00 9C 40".Split(' ').ToList());
            // The float constructor takes the corners in that same order, as the sum shows:
            // front-left 4 + 1 = 5, rear-right 2 + 4 = 6.
            TickInformation other = new TickInformation(1f, 2f, 3f, 4f);

            Assert.Equal(new[] { 4f, 3f, 1f, 2f }, corners(tick));
            Assert.Equal(new[] { 5f, 5f, 4f, 6f }, corners(tick + other));
            // Each operator works corner by corner, scaling works with the factor on either side,
            // and dividing by 2 turns 4, 3, 1, 2 into 2, 1.5, 0.5, 1.
            Assert.Equal(new[] { 3f, 1f, -2f, -2f }, corners(tick - other));
            Assert.Equal(new[] { 8f, 6f, 2f, 4f }, corners(2f * tick));
            Assert.Equal(new[] { 12f, 9f, 3f, 6f }, corners(tick * 3f));
            Assert.Equal(new[] { 2f, 1.5f, 0.5f, 1f }, corners(tick / 2f));
        }

        [Fact]
        public void StartWaitsForTheP5MPWhichThenFollowsTheLeaningSkierAndLevelsAfterTheRun()
        {
            // Settings, platform and plates all use COM index 7, and the platform is started
            // before the scene loads.
            UseP5MP(7);
            using (P5MPPlatform platform = new P5MPPlatform(7, Dir))
            using (ForcePlate left = Plate(true, 10, 10, 10, 10))
            using (ForcePlate right = Plate(false, 10, 10, 10, 10))
            {
                platform.Start();
                LoadScene(0);
                Run(1f);
                // The StartButton click waits on the platform: three seconds later the ski scene
                // has still not loaded, and 1.5 s after that the system reports the platform
                // initialized and the scene is there.
                Player.Act("click StartButton");
                Run(3f);
                Assert.Null(InputManager.instance);
                Run(1.5f);
                Assert.True(MotionVR_Manager.GetCurrentSystem().isPlatformInitialized);
                Assert.NotNull(InputManager.instance);

                // The second click starts the run, and leaning forward then moves the cylinders.
                Player.Act("click StartButton");
                left.SetLoads(5, 5, 25, 25);
                right.SetLoads(5, 5, 25, 25);
                RunUntil(() => Reading() && InputManager.instance.YAxis > 0.666f);
                Run(0.2f);
                int[] cylinders = platform.LastCylinders;
                // Pitch alone keeps cylinders 0 and 1, and likewise 2 and 3, within one step of
                // each other, while the two pairs sit on opposite sides of 40959, the value all
                // four return to after Escape below.
                Assert.True(Math.Abs(cylinders[0] - cylinders[1]) <= 1 && Math.Abs(cylinders[2] - cylinders[3]) <= 1);
                Assert.True((cylinders[0] - 40959) * (cylinders[2] - 40959) < 0, "Leaning forward moves the front and rear cylinders in opposite directions");

                Player.Act("click SettingsButton");
                Player.Act("click Header_MotionVR");
                Player.Frame();
                MotionVR_AxisFeedBack feedback = UnityEngine.Object.FindObjectOfType<MotionVR_AxisFeedBack>();
                LogicalModifiers modifiers = MotionVR_Manager.GetModifiers();
                // The feedback shows 10 × pitch as the front value, so a pitch of 0.6 reads 6.0;
                // the rear reads 0.0, and the front and right maxima read 10.0 °.
                Assert.Equal(0.6f, modifiers.Pitch, 2);
                Assert.Equal((10 * modifiers.Pitch).ToString("F1"), feedback.informationFrontValue.text);
                Assert.Equal("0.0", feedback.informationRearValue.text);
                Assert.Equal("10.0 °", feedback.informationFrontMax.text);
                Assert.Equal("10.0 °", feedback.informationRightMax.text);

                // With 40 kg left and 80 kg right, cylinder 1 must rise above cylinder 0, and
                // cylinder 2 above cylinder 3, by more than 1000 each.
                left.SetLoads(10, 10, 10, 10);
                right.SetLoads(20, 20, 20, 20);
                RunUntil(() => platform.LastCylinders[1] > platform.LastCylinders[0] + 1000 && platform.LastCylinders[2] > platform.LastCylinders[3] + 1000);
                // Escape ends the run, and the cylinders return to 40959 each.
                Player.Act("key Escape");
                RunUntil(() => Cylinders(platform) == "40959 40959 40959 40959");

                // In flexible mode with medio-lateral mixing, the plates move the platform outside
                // a run: roll becomes half the plates' axis x and pitch stays 0, so an axis of 0.3
                // gives a roll of 0.15.
                MotionVR_Manager.instance.FlexibleMode.isFlexibleModeEnable = true;
                MotionVR_Manager.instance.FlexibleMode.allowFlexibleModeMixMedioLateral = true;
                RunUntil(() => MotionVR_Manager.GetModifiers().Roll > 0.09f);
                Run(0.1f);
                modifiers = MotionVR_Manager.GetModifiers();
                Assert.Equal(0.5f * Plates.GetAxis(true).x, modifiers.Roll, 3);
                Assert.Equal(0f, modifiers.Pitch, 3);
                RunUntil(() => platform.LastCylinders[1] > platform.LastCylinders[0] && platform.LastCylinders[2] > platform.LastCylinders[3]);
                Quit();
            }
        }

        [Fact]
        public void ArrowKeysDriveTheP5MPToItsLimitsUntilAnEmergencyStopHoldsItAndItsSettingsAreSaved()
        {
            UseP5MP(8);
            using (P5MPPlatform platform = new P5MPPlatform(8, Dir))
            {
                platform.Start();
                LoadScene(0);
                // No plates are used here; the 5.5 s wait gives the platform time to initialize
                // before manual control.
                Run(5.5f);
                EmergencyButtons_UIManager emergency = UnityEngine.Object.FindObjectOfType<EmergencyButtons_UIManager>();
                // Under manual control the held arrow keys drive the cylinders: Up pushes 0 and 1
                // to 16384 and 2 and 3 to 63896, and adding Right brings 1 and 3 back to 40959.
                MotionVR_Manager.instance.isManuallyControlled = true;
                Player.Act("hold UpArrow");
                RunUntil(() => Cylinders(platform) == "16384 16384 63896 63896");
                Player.Act("hold RightArrow");
                RunUntil(() => Cylinders(platform) == "16384 40959 63896 40959");

                // After the emergency stop, the held Down key must leave the cylinders where they
                // were for more than 30 platform frames, and the pop-up stays open.
                Player.Act("click EmergencyStop");
                Player.Act("release UpArrow");
                Player.Act("release RightArrow");
                Player.Act("hold DownArrow");
                int frames = platform.FrameCount;
                RunUntil(() => platform.FrameCount > frames + 30);
                Assert.Equal("16384 40959 63896 40959", Cylinders(platform));
                Assert.True(emergency.emergencyPopUp.activeSelf);

                // Releasing the emergency closes the pop-up and lets the still-held Down key drive
                // the cylinders to the opposite values.
                Player.Act("click EmergencyRelease");
                RunUntil(() => Cylinders(platform) == "63896 63896 16384 16384");
                Assert.False(emergency.emergencyPopUp.activeSelf);

                // Saving writes the settings as compact JSON with the new COM index.
                MotionVR_Manager.GetUserSettings().COMIndex = 9;
                MotionVR_UserSettings.SaveUserSettings();
                Assert.Equal("{\"platformType\":4,\"COMIndex\":9}", File.ReadAllText(Path.Combine(DataFolder, "MotionVR.settings")));
                Player.Act("release DownArrow");
                Quit();
            }
        }
    }
}
