/*
 * Drives both platform types end to end from the Menu scene: the test starts the device objects,
 * loads scene 0, advances play time with Run and RunUntil, and checks what the managers read,
 * record, store or send. One test follows two force plates from discovery through loads,
 * recording, tare, the periodic restart of their data flow and the close on quit; the other
 * follows a P5MP platform from its settings file through setup, a custom heave and the ramp down
 * that delays quitting.
 */
using System;
using System.IO;
using System.Threading;
using Devices;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.StaticVR;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>StaticVR and MotionVR with the device stand-ins, from the Menu scene.</summary>
    public class DeviceTests : WorldTest
    {
        [Fact]
        public void StaticVRFindsBothPlatesReadsTheirLoadsTaresAndClosesOnQuit()
        {
            using (ForcePlate left = new ForcePlate("/dev/ttyUSB0", true))
            using (ForcePlate right = new ForcePlate("/dev/ttyUSB1", false))
            {
                // The left plate carries 4 × 10 = 40 and the right 4 × 20 = 80, so the total is
                // 120 and the left share is 40 / 120 = 1/3; equal sensors on a plate put its
                // centre of pressure at (0.5, 0.5).
                left.SetLoads(10, 10, 10, 10);
                right.SetLoads(20, 20, 20, 20);
                int restarts = 0;
                // Counts the plate's replies to a data-flow start received while it already
                // streams; Interlocked keeps the count exact if the log is written from another
                // thread.
                left.Log = line => { if (line.Contains("START_DATAFLOW (already streaming)")) Interlocked.Increment(ref restarts); };
                left.Start();
                right.Start();
                LoadScene(0);
                RunUntil(() => StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.AllPlatformsReading);
                Assert.Equal("Left platform found!", StaticVR_Manager.instance.portsState["/dev/ttyUSB0"]);
                Assert.Equal("Right platform found!", StaticVR_Manager.instance.portsState["/dev/ttyUSB1"]);

                StaticVR_Inputs input = StaticVR_Manager.Input;
                RunUntil(() => Math.Abs(input.GetTotalWeight(false) - 120f) < 0.01f);
                Assert.Equal(1f / 3f, input.GetLeftPercentage(false), 3);
                Assert.Equal(new Vector2(0.5f, 0.5f), input.GetLeftCenterOfPressure(false));
                Assert.True(input.GetAxis(false).x > 0.1f, "More load on the right plate moves the axis to the right");
                string record = Path.Combine(Dir, "record.csv");
                DataRecorder.GetSingleton().StartRecording(record, true, false, false);
                Run(0.1f);
                DataRecorder.GetSingleton().StopRecording();
                // With steady loads the position never moves, so the summary's Length row holds
                // zeros.
                Assert.Contains("Length;0;0;", File.ReadAllLines(record));

                // The right plate now carries 120, with 80 on its last two sensors: the total
                // becomes 40 + 120 = 160 and the right centre of pressure y is 80 / 120 = 2/3.
                right.SetLoads(20, 20, 40, 40);
                RunUntil(() => Math.Abs(input.GetTotalWeight(true) - 160f) < 0.01f);
                Assert.True(input.GetAxis(true).y > 0.05f, "More load on the front moves the axis forward");
                Assert.Equal(2f / 3f, input.GetRigthCenterOfPressure(false).y, 3);

                // The tare file is written under this folder, so the folder has to exist before
                // the button is clicked.
                Directory.CreateDirectory("C:/Solvira/Settings");
                Player.Act("click SubTareButton");
                RunUntil(() => Math.Abs(input.GetTotalWeight(true)) < 0.5f);
                Assert.Contains("\"rightBaseline\":{\"frontLeft\":40.0", File.ReadAllText("C:/Solvira/Settings/tare.config"));

                RunUntil(() => restarts > 0, 40f); // the data flow is started again every 30 s
                Player.Act("quit");
                Player.Frame();
                Assert.True(Player.HasQuit);
                Assert.Equal(StaticVR_Manager.PlatformState.Active, StaticVR_Manager.GetState());
                // Quitting has to stop both plates streaming; the wait allows up to 3 s for that.
                Assert.True(SpinWait.SpinUntil(() => !left.Streaming && !right.Streaming, 3000));
            }
        }

        [Fact]
        public void MotionVRStartsTheP5MPFollowsTheModifiersAndRampsDownOnQuit()
        {
            Directory.CreateDirectory(DataFolder);
            // The port index in the settings matches the 7 given to the platform object below.
            File.WriteAllText(Path.Combine(DataFolder, "MotionVR.settings"), "{\"platformType\":4,\"COMIndex\":7}");
            using (P5MPPlatform platform = new P5MPPlatform(7, Dir))
            {
                platform.Start();
                LoadScene(0);
                Run(5.5f);
                RunUntil(() => MotionVR_Manager.instance.isActive && platform.LastCylinders != null && platform.LastCylinders[0] == 0x9FFF);
                Assert.True(platform.SetupSeen);
                Assert.Equal(0xFFFF, platform.PowerCap);
                Assert.Equal(0, platform.BadFrameCount);

                MotionVR_Controller.instance.SendCustomModifiers(new LogicalModifiers(0f, 0f, 1f));
                RunUntil(() => platform.LastCylinders[0] == 63896);
                Assert.Equal(new[] { 63896, 63896, 63896, 63896 }, platform.LastCylinders);

                Player.Act("quit");
                Run(1f);
                // A second after quit the application still runs while the platform ramps down;
                // the quit follows within 10 s and leaves every cylinder at 1638.
                Assert.False(Player.HasQuit);
                RunUntil(() => Player.HasQuit, 10f);
                Assert.Equal(new[] { 1638, 1638, 1638, 1638 }, platform.LastCylinders);
                Assert.False(MotionVR_Manager.instance.isActive);
            }
        }
    }
}
