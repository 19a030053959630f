/*
 * Checks the ski scene's look, sound and flow: gate hint arrows and gate fading, mixer values for
 * volume and ski sound, bobbing balloons, the session timer, Escape and exit with and without a
 * gp.lock file, the second-screen camera, and a separately started program run with --gpv3 and
 * --autostart. Tests either load scene 1 directly or start from the menu through StartSkiFromMenu,
 * which writes settings.cfg first. They then move the skier with MoveSkierTo and let time pass
 * with Run before reading components found by type or by their parent's name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using LorreNix.Menu;
using UnityEngine;
using UnityEngine.XR;
using Xunit;

namespace Tests
{
    public class SkiSceneTests : WorldTest
    {
        /// <summary>
        /// Finds components of type T whose direct parent object is named parent, such as the poles
        /// and arrow that sit under Gate2.
        /// </summary>
        static T[] Under<T>(string parent) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.transform.parent != null && c.transform.parent.name == parent).ToArray();
        }

        /// <summary>
        /// Takes the first arrow under the gate, whose sprite colour and enabled state the hint
        /// tests read.
        /// </summary>
        static SpriteRenderer Arrow(int gate) { return Under<ArrowManager>("Gate" + gate)[0].GetComponent<SpriteRenderer>(); }

        static void StartSkiFromMenu(string settings)
        {
            File.WriteAllText("settings.cfg", settings);
            LoadScene(0);
            Player.Frame();
            Player.Act("click StartButton");
            Run(0.1f);
        }

        /// <summary>
        /// Compares only red, green and blue, summing their differences against 0.01, so alpha is
        /// ignored.
        /// </summary>
        static void AssertClose(Color expected, Color actual)
        {
            Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.01f, "Expected " + expected + ", got " + actual);
        }

        [Fact]
        public void HintArrowIsGreenWithinGateWidthRedOutsideAndHiddenBeyondMinus200()
        {
            LoadScene(1);
            MoveSkierTo(0f, -1f);       // Gate1 at z -1.5, Gate2 at z 1.5
            // Arrow colours change over time rather than at once, so each colour check waits 0.6
            // s.
            Run(0.6f);
            // At z -1, Gate1 is 0.5 away, within GateWidth, and green, while Gate2 is 2.5 away and
            // red.
            AssertClose(Color.green, Arrow(1).color);
            AssertClose(Color.red, Arrow(2).color);

            MoveSkierTo(0f, 1f);
            Assert.NotEqual(Color.red, Arrow(1).color);
            Run(0.6f);
            AssertClose(Color.red, Arrow(1).color);
            AssertClose(Color.green, Arrow(2).color);

            Assert.True(Arrow(6).enabled);      // x -180
            Assert.False(Arrow(7).enabled);     // x -210
        }

        [Fact]
        public void HintArrowsHideWhenSettingsTurnGateHintsOff()
        {
            StartSkiFromMenu("GateHints=false\n");
            Player.Frame();
            Assert.False(Arrow(1).enabled);
        }

        [Fact]
        public void GateHidesCloseFadesFartherAndShowsAgainAfterTheDelay()
        {
            LoadScene(1);
            MeshRenderer[] poles = Under<MeshRenderer>("Gate2");     // x -60, z 1.5
            // At 4.5 units before Gate2 the poles are shown at half alpha, and at 2 units they are
            // hidden.
            MoveSkierTo(-55.5f, 1.5f);
            Assert.True(poles.All(p => p.enabled && Mathf.Abs(p.material.color.a - 0.5f) < 0.001f));

            MoveSkierTo(-58f, 1.5f);
            Assert.True(poles.All(p => !p.enabled));

            // Once passed, at 7 units beyond, the poles stay hidden for more than 2 s and are
            // fully opaque again by 3 s.
            MoveSkierTo(-67f, 1.5f);
            Run(2f);
            Assert.True(poles.All(p => !p.enabled));
            Run(1f);
            Assert.True(poles.All(p => p.enabled && p.material.color.a == 1f));
        }

        [Fact]
        public void VolumeSliderSetsTheMasterVolume()
        {
            LoadScene(1);
            Player.Frame();
            // A slider value of 50 sets the mixer's VolumeMaster to -30 and is kept in MainVolume.
            Player.Act("slide VolumeSlider 50");

            AudioManager.instance.Master.GetFloat("VolumeMaster", out float volume);
            Assert.Equal(-30f, volume);
            Assert.Equal(50f, Variables.instance.MainVolume);
        }

        [Fact]
        public void BumpRampsTheSkiSoundFiltersAndVolume()
        {
            LoadScene(1);
            MoveSkierTo(-45f, 0f);
            // Half a second on the bump brings the high-pass to within 10 of 3000 and the SFX
            // volume to within 0.1 of 10.
            Run(0.5f);

            var mixer = AudioManager.instance.SFXMixer.audioMixer;
            mixer.GetFloat("HighPassSFX", out float highPass);
            mixer.GetFloat("LowPassSFX", out float lowPass);
            mixer.GetFloat("VolumeSFX", out float volume);
            Assert.InRange(highPass, 2990f, 3000f);
            Assert.InRange(volume, 9.9f, 10f);
            Assert.InRange(lowPass, 2000 + Mathf.PerlinNoise(Time.time / 4, 0) * 3000 + 1, 4000f);     // reset to its drift each frame, pulled up from there
        }

        [Fact]
        public void SkiSoundLoopsOnceTheRunHasBegun()
        {
            LoadScene(1);
            Run(0.5f);
            // True when some looping AudioSource is playing the ski clip: false before the start
            // click and true 0.1 s after it.
            Func<bool> skiSoundPlaying = () => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == AudioManager.instance.SkiSound && s.loop && s.isPlaying);
            Assert.False(skiSoundPlaying());

            Player.Act("click StartButton");
            Run(0.1f);
            Assert.True(skiSoundPlaying());
        }

        [Fact]
        public void BalloonsBobOnlyUpAndDownWithinTwoMetres()
        {
            LoadScene(1);
            Transform balloon = UnityEngine.Object.FindObjectOfType<BalloonIdle>().transform;
            Vector3 start = balloon.position;
            float lowest = start.y, highest = start.y;
            // Over 600 frames, x and z must never change, while y must move by more than 0.05 and
            // stay within 2 units of where it started.
            for (int i = 0; i < 600; i++)
            {
                Player.Frame();
                Assert.Equal(start.x, balloon.position.x);
                Assert.Equal(start.z, balloon.position.z);
                lowest = Mathf.Min(lowest, balloon.position.y);
                highest = Mathf.Max(highest, balloon.position.y);
            }
            Assert.True(highest - lowest > 0.05f);
            Assert.True(lowest >= start.y - 2f && highest <= start.y + 2f);
        }

        [Fact]
        public void SessionEndsAfterItsDurationOfPlayingOnly()
        {
            StartSkiFromMenu("session_duration=5\n");
            // The six seconds before the run starts do not count toward the 5 s session; after the
            // start click, the quit comes between 4.8 s and 5.2 s.
            Run(6f);
            Assert.False(Player.HasQuit);

            Player.Act("click StartButton");
            Run(4.8f);
            Assert.False(Player.HasQuit);
            Run(0.4f);
            Assert.True(Player.HasQuit);
        }

        [Fact]
        public void EscapeLeavesTheRunForTheMenu()
        {
            LoadScene(1);
            Player.Act("click StartButton");
            Player.Frame();
            // Escape during a run loads the menu instead of quitting, so the skier's InputManager
            // is gone.
            Player.Act("key Escape");
            Player.Frame();

            Assert.False(Player.HasQuit);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenu>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<InputManager>());
        }

        [Fact]
        public void ExitQuitsTheProgramUnderThePatientManager()
        {
            // With a gp.lock file present, the exit button quits the program and the run stops
            // playing.
            File.WriteAllText("gp.lock", "");
            LoadScene(1);
            Player.Act("click StartButton");
            Player.Frame();
            Player.Act("click ExitButton");
            Player.Frame();

            Assert.True(Player.HasQuit);
            Assert.False(InputManager.instance.playing);
        }

        [Fact]
        public void MenuEscapeReloadsTheMenuAndOnlyAPatientManagerQuitRunsBeforeApplicationQuit()
        {
            LoadScene(0);
            Player.Frame();
            MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
            // Without gp.lock, Escape in the menu destroys the old menu and loads a new one rather
            // than quitting.
            Player.Act("key Escape");
            Player.Frame();
            Assert.False(Player.HasQuit);
            Assert.True(menu == null);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<MainMenu>());

            Player.Frame();
            bool ran = false;
            // The quit button then quits without firing BeforeApplicationQuit, which fires only in
            // the gp.lock case below.
            UnityEngine.Object.FindObjectOfType<QuitManager>().BeforeApplicationQuit.AddListener(() => ran = true);
            Player.Act("click QuitButton");
            Player.Frame();
            Assert.True(Player.HasQuit);
            Assert.False(ran);
        }

        [Fact]
        public void MenuEscapeUnderThePatientManagerQuitsAndStopsTheRecording()
        {
            File.WriteAllText("gp.lock", "");
            LoadScene(0);
            Player.Frame();
            var recorder = UnityEngine.Object.FindObjectOfType<LorreNix.PlatformPackage.Recorder.DataRecorder>();
            // With gp.lock, Escape in the menu quits, fires BeforeApplicationQuit and stops the
            // running recording, which ends its file with End of recording.
            recorder.StartRecording(Path.Combine(Dir, "record.csv"), true, true, false);
            Player.Frame();
            bool ran = false;
            UnityEngine.Object.FindObjectOfType<QuitManager>().BeforeApplicationQuit.AddListener(() => ran = true);

            Player.Act("key Escape");
            Player.Frame();
            Assert.True(Player.HasQuit);
            Assert.True(ran);
            Assert.False(recorder.IsRecording());
            Assert.Contains("End of recording.", File.ReadAllText(Path.Combine(Dir, "record.csv")));
        }

        [Fact]
        public void SecondScreenCameraFollowsTheSkierWhenEnabled()
        {
            // XR is switched on first so the check can see the second-screen setting turn it off.
            XRSettings.enabled = true;
            StartSkiFromMenu("enableSecondScreenDisplay=true\n");
            Player.Frame();
            MultidisplayManager displays = UnityEngine.Object.FindObjectOfType<MultidisplayManager>();

            // The second-screen camera is parented to the skier camera at zero offset, so it
            // follows the skier.
            Assert.True(displays.secondScreenCamera.gameObject.activeSelf);
            Assert.Equal(InputManager.instance.Cam.transform, displays.secondScreenCamera.parent);
            Assert.Equal(Vector3.zero, displays.secondScreenCamera.localPosition);
            Assert.False(XRSettings.enabled);
        }

        [Fact]
        public void SecondScreenCameraIsOffWithoutTheSetting()
        {
            // Without the setting the camera stays off, and XR is left on.
            XRSettings.enabled = true;
            StartSkiFromMenu("");
            Player.Frame();
            MultidisplayManager displays = UnityEngine.Object.FindObjectOfType<MultidisplayManager>();

            Assert.False(displays.secondScreenCamera.gameObject.activeSelf);
            Assert.True(XRSettings.enabled);
        }

        [Fact]
        public void Gpv3SkipsTheMenuAndAutostartStartsTheRunAfterItsCountdown()
        {
            // Starts the built program as its own process under mono in the test folder, with
            // --gpv3 and a two-second autostart, and talks to it through standard input.
            string start = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start.exe");
            var info = new ProcessStartInfo("mono", "\"" + start + "\" --gpv3 --autostart 2")
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            var output = new StringBuilder();
            using (Process program = Process.Start(info))
            {
                // Both output streams are read on other threads, so every access to the shared
                // buffer takes its lock.
                program.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                program.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                program.BeginOutputReadLine();
                program.BeginErrorReadLine();
                // Sends the action every 200 ms for up to 20 s until the output contains the
                // wanted text; it returns false as soon as the process has exited, and false when
                // time runs out.
                Func<string, string, bool> ask = (action, wanted) =>
                {
                    for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end; System.Threading.Thread.Sleep(200))
                    {
                        if (program.HasExited) return false;
                        program.StandardInput.WriteLine(action);
                        lock (output) if (output.ToString().Contains(wanted)) return true;
                    }
                    return false;
                };
                try
                {
                    // The score text on screen shows the ski scene came up without the menu.
                    // Playing is false during the countdown, whose text reads 1 or 2, a comma and
                    // a digit, and true once it ends.
                    Assert.True(ask("screen", "Text Score: 0 / 0"), output.ToString());
                    Assert.True(ask("inspect SkierCamera", "playing = False"), output.ToString());
                    Assert.Matches("Text timeBeforeStartText: [12],[0-9]", output.ToString());
                    Assert.True(ask("inspect SkierCamera", "playing = True"), output.ToString());
                    // Clearing the buffer makes the next screen dump show that the countdown text
                    // is gone after the start.
                    lock (output) output.Clear();
                    Assert.True(ask("screen", "Slider VolumeSlider"), output.ToString());
                    Assert.DoesNotContain("timeBeforeStartText", output.ToString());
                    // The quit command must end the process within 10 s; if it is still running
                    // either way, the finally block kills it.
                    program.StandardInput.WriteLine("quit");
                    Assert.True(program.WaitForExit(10000));
                }
                finally
                {
                    if (!program.HasExited) program.Kill();
                }
            }
        }
    }
}
