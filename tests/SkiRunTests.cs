/*
 * Plays the run and checks its rules: gates count when passed but are validated only within
 * GateWidth of the gate's z. A bump raises IsOnBump and then IsOnBumpEnd before both clear. Values
 * in settings.cfg override Variables, while unset ones keep their defaults.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SkiRunTests : WorldTest
    {
        [Fact]
        public void GatesPassedCountOnTheScoreAndOnlyNearOnesAreValidated()
        {
            LoadScene(1);
            Player.Act("click StartButton");
            Player.Frame();
            // Each pair of moves crosses one gate's x, -30 and then -60, at a chosen z.
            MoveSkierTo(-29f, -1f);
            MoveSkierTo(-31f, -1f);     // Gate1 at z -1.5: within GateWidth 2
            MoveSkierTo(-59f, 5f);
            MoveSkierTo(-61f, 5f);      // Gate2 at z 1.5: 3.5 away

            Assert.Equal(2, GameManager.GatesTotal);
            Assert.Equal(1, GameManager.GatesValidated);
            Assert.Equal("1 / 2", UISkiManager.instance.ScoreText.text);
        }

        [Fact]
        public void EnteringThenLeavingABumpSetsIsOnBumpThenIsOnBumpEnd()
        {
            LoadScene(1);
            MoveSkierTo(-45f, 0f);
            Run(0.05f);
            // At x -45 the skier is on the bump but not yet at its end; at -50 both flags hold,
            // and 0.2 s later both have cleared.
            Assert.True(InputManager.instance.IsOnBump);
            Assert.False(InputManager.instance.IsOnBumpEnd);

            MoveSkierTo(-50f, 0f);
            Run(0.05f);
            Assert.True(InputManager.instance.IsOnBump && InputManager.instance.IsOnBumpEnd);
            Run(0.2f);
            Assert.False(InputManager.instance.IsOnBump || InputManager.instance.IsOnBumpEnd);
        }

        [Fact]
        public void VariablesTakeTheValuesOfSettingsCfg()
        {
            File.WriteAllText("settings.cfg", "GateHints=false\nGateWidth=3.5\nsession_duration=5\n");
            LoadScene(0);
            Player.Frame();
            Player.Act("click StartButton");
            Run(0.1f);

            Assert.NotNull(InputManager.instance);
            Assert.False(Variables.instance.GateHints);
            Assert.Equal(3.5f, Variables.instance.GateWidth);
            Assert.Equal(5f, Variables.instance.session_duration);
            // MainVolume is absent from the file and so keeps 80.
            Assert.Equal(80f, Variables.instance.MainVolume);
        }
    }
}
