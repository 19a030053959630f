/*
 * Drives the settings panels through player actions in scene 0. The sub-panel toggles show and
 * hide the StaticVR and MotionVR sub-panels one at a time. On the MotionVR tab, the amplitude
 * slider writes one value into all six motion factors, and a preset then eases the slider toward
 * its own value over about two seconds.
 */
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PlatformPanelTests : WorldTest
    {
        [Fact]
        public void SubPlatformPanelShowsAndHidesItsPanels()
        {
            LoadScene(0);
            Player.Frame();
            SubPlatformPanel_UIManager sub = SubPlatformPanel_UIManager.instance;
            // After the first frame both sub-panels are shown, so each toggle below starts from a
            // known state.
            Assert.True(sub.StaticVRSubPanel.activeSelf && sub.MotionVRSubPanel.activeSelf);

            sub.ToggleStaticVRSubPanel(false);
            sub.ToggleMotionVRSubPanel(false);
            Assert.False(sub.StaticVRSubPanel.activeSelf || sub.MotionVRSubPanel.activeSelf);
            sub.ToggleMotionVRSubPanel(true);
            Assert.True(sub.MotionVRSubPanel.activeSelf);
        }

        [Fact]
        public void AmplitudeSliderSetsAllFactorsAndAPresetEasesItToItsValue()
        {
            LoadScene(0);
            Player.Frame();
            Player.Act("click SettingsButton");
            Player.Act("click Header_MotionVR");
            // A second click on the same header must leave its panel open rather than close it.
            Player.Act("click Header_MotionVR");
            Run(0.1f);
            MotionVR_UIManager panel = Object.FindObjectOfType<MotionVR_UIManager>();
            Assert.True(panel != null && Object.FindObjectOfType<StaticVR_UIManager>() == null && Object.FindObjectOfType<InformationPanel_UIManager>() == null,
                "A header (clicked again too) shows its own panel alone");
            Player.Act("slide AmplitudeSlider 0.4");
            MotionVR_Factors factors = MotionVR_Manager.GetCurrentFactors();
            Assert.All(new[] { factors.Factor_Front, factors.Factor_Rear, factors.Factor_Left, factors.Factor_Right, factors.Factor_Up, factors.Factor_Down },
                f => Assert.Equal(0.4f, f));

            Player.Act("click PresetHigh");
            // Half a second in, the slider lies between its old 0.4 and the preset's 1, so the
            // change is eased rather than instant; by 2.1 s it has arrived and the factors have
            // followed.
            Run(0.5f);
            Assert.InRange(panel.SliderGlobal.value, 0.45f, 0.95f);
            Run(1.6f);
            Assert.Equal(1f, panel.SliderGlobal.value);
            Assert.Equal(1f, factors.Factor_Down);
        }
    }
}
