/*
 * Drives the main menu and the shared pieces around it through scene 0 and checks what they show.
 * Small helpers find the menu, pick named or active children of a transform, capture the "screen"
 * action's console output and tell whether the second scene is loaded. The tests cover the product
 * text, adding and removing menus, the start and quit buttons, panel switching and button colours,
 * the shortcut carousel, the change-log slide, text formats, the FPS key, objects kept across
 * scene loads, the feature list, the material cache, the VR cursor and the example wheel.
 */
using System;
using System.IO;
using System.Linq;
using LorreNix;
using LorreNix.FPSCounter;
using LorreNix.Formatting;
using LorreNix.Menu;
using LorreNix.MovingPanel;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.QLM;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class MenuTests : WorldTest
    {
        /// <summary>
        /// Looked up again on each access, so it follows the menu of whichever scene is loaded.
        /// </summary>
        static MainMenu Menu { get { return Object.FindObjectOfType<MainMenu>(); } }

        static void StartMenu()
        {
            LoadScene(0);
            Player.Frame();
        }

        /// <summary>
        /// Single throws unless exactly one direct child has the name, so a missing or duplicated
        /// child fails the test.
        /// </summary>
        static GameObject Child(Transform parent, string name)
        {
            return parent.Cast<Transform>().Single(t => t.name == name).gameObject;
        }

        /// <summary>
        /// Names the direct children that are active themselves, in sibling order.
        /// </summary>
        static string[] ActiveChildren(Transform parent)
        {
            return parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
        }

        /// <summary>
        /// Captures what the "screen" action prints; Console.Out is restored even when the action
        /// throws.
        /// </summary>
        static string Screen()
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try { Player.Act("screen"); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>
        /// An InputManager only exists once the second scene is loaded, so its presence tells that
        /// StartButton worked.
        /// </summary>
        static bool SkiLoaded { get { return Object.FindObjectOfType<InputManager>() != null; } }

        [Fact]
        public void ScreenShowsTheNameVersionAndUdi()
        {
            LoadScene(0);
            // Set after loading and before the first frame is played. With version 1.0.0,
            // {v1}{v2}{v3} becomes "100" and the escaped \n appears as " | ", giving "SKI-100 |
            // EU", followed by the version.
            Menu.productUID_static = "SKI-{v1}{v2}{v3}\\nEU";
            Player.Frame();

            string screen = Screen();
            Assert.Contains("Text text_softwareName: Ski", screen);
            Assert.Contains("Text text_softwareVersion: Version 1.0.0", screen);
            Assert.Contains("Text text_productUID: UDI : SKI-100 | EU - v1.0.0", screen);
        }

        [Fact]
        public void MenusAndShortcutsAreAddedAndRemovedWithTheirButtonsAndPanels()
        {
            StartMenu();
            MainMenu menu = Menu;
            // The menu starts with three entries, and the Shortcuts panel carries the carousel.
            Assert.Equal(new[] { "Exercise", "Informations", "Shortcuts" }, menu.GetMenus());
            Assert.NotNull(Child(menu.content_panel, "Panel_Shortcuts").GetComponent<UI_Raccourcis>());

            menu.AddNewMenu("Help");
            Assert.Equal("Help", Child(menu.content_button, "Button_Help").GetComponentInChildren<Text>().text);
            Assert.NotNull(Child(menu.content_panel, "Panel_Help"));

            // Removing a menu removes both its button and its panel and keeps the others in their
            // order.
            menu.RemoveMenu("Informations");
            Assert.Equal(new[] { "Exercise", "Shortcuts", "Help" }, menu.GetMenus());
            Assert.Equal(new[] { "Button_Exercise", "Button_Shortcuts", "Button_Help" }, menu.content_button.Cast<Transform>().Select(t => t.name));
            Assert.Equal(new[] { "Panel_Exercise", "Panel_Shortcuts", "Panel_Help" }, menu.content_panel.Cast<Transform>().Select(t => t.name));
        }

        [Fact]
        public void StartButtonOpensSkiOnTheNextFrameWithoutAPlatform()
        {
            StartMenu();
            // The scene is not loaded on the click itself, only on the frame after it.
            Player.Act("click StartButton");
            Assert.False(SkiLoaded);
            Player.Frame();
            Assert.True(SkiLoaded);
        }

        [Fact]
        public void QuitButtonQuits()
        {
            StartMenu();
            Player.Act("click QuitButton");
            Player.Frame();
            Assert.True(Player.HasQuit);
        }

        [Fact]
        public void LeftPanelButtonShowsItsPanelOnlyAndColoursTheButtons()
        {
            StartMenu();
            MainMenu menu = Menu;
            Assert.Equal(new[] { "Panel_Exercise" }, ActiveChildren(menu.content_panel));

            Player.Act("click Button_Informations");
            Player.Act("hover Button_Exercise");
            Player.Frame();
            Assert.Equal(new[] { "Panel_Informations" }, ActiveChildren(menu.content_panel));
            // The selected button turns green and a hovered one yellow; leaving it turns it back
            // to white.
            Assert.Equal(Color.green, Child(menu.content_button, "Button_Informations").GetComponent<Image>().color);
            Assert.Equal(Color.yellow, Child(menu.content_button, "Button_Exercise").GetComponent<Image>().color);

            Player.Act("leave Button_Exercise");
            Player.Frame();
            Assert.Equal(Color.white, Child(menu.content_button, "Button_Exercise").GetComponent<Image>().color);
        }

        [Fact]
        public void ShortcutsCarouselMovesClampedAndHidesTheArrowsAtTheEnds()
        {
            StartMenu();
            Player.Act("click Button_Shortcuts");
            Run(0.05f);
            UI_Raccourcis carousel = Object.FindObjectOfType<UI_Raccourcis>();
            Transform pages = carousel.content.transform;
            // Only one shortcut page is active at a time, and the left arrow is hidden on the
            // first page.
            Assert.Equal(new[] { "Shortcut1" }, ActiveChildren(pages));
            Assert.False(carousel.leftArrow.activeSelf);

            Player.Act("click NextShortcut");
            Player.Frame();
            Assert.Equal(new[] { "Shortcut2" }, ActiveChildren(pages));
            Assert.True(carousel.leftArrow.activeSelf && carousel.rightArrow.activeSelf);

            // With three pages, two more steps from page 2 stop at page 3 and hide the right
            // arrow.
            Player.Act("click NextShortcut");
            carousel.Next();
            Player.Frame();
            Assert.Equal(new[] { "Shortcut3" }, ActiveChildren(pages));
            Assert.False(carousel.rightArrow.activeSelf);

            // Four steps back from page 3 stop at page 1.
            for (int i = 0; i < 4; i++) carousel.Previous();
            Player.Frame();
            Assert.Equal(new[] { "Shortcut1" }, ActiveChildren(pages));
            Assert.False(carousel.leftArrow.activeSelf);
        }

        [Fact]
        public void ChangeLogPanelSlidesAwayAndItsButtonTextIsTurned()
        {
            StartMenu();
            MP_MovingPanelScript moving = Object.FindObjectOfType<MP_MovingPanelScript>();
            ((RectTransform)Child(moving.transform, "ChangeLogButton").transform).sizeDelta = new Vector2(40, 200);

            Player.Act("click ChangeLogButton");
            Run(0.1f);
            Assert.True(moving.Image_opened.activeSelf);
            Run(0.2f);
            // After 0.3 s the panel rests at (-400, -600) with the closed image shown; while it is
            // still sliding, the opened image is shown instead.
            Assert.Equal(new Vector2(-400, -600), moving.Panel_main.anchoredPosition);
            Assert.False(moving.Image_opened.activeSelf);
            Assert.True(moving.Image_closed.activeSelf);
            Player.Act("click ChangeLogButton");
            Run(0.3f);
            Assert.Equal(Vector2.zero, moving.Panel_main.anchoredPosition);

            RectTransform label = (RectTransform)moving.GetComponentInChildren<MP_ButtonTextFitter>().transform;
            // The label is turned 90° and swaps the button's 40 × 200 into 200 × 40, so it spans
            // the button's length.
            Assert.Equal(new Vector3(0, 0, 90), label.localEulerAngles);
            Assert.Equal(new Vector2(200, 40), label.sizeDelta);
            // A canvas scale of 1.5 leaves the label's size unchanged.
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>()) canvas.scaleFactor = 1.5f;
            Player.Frame();
            Assert.Equal(new Vector2(200, 40), label.sizeDelta);
        }

        [Fact]
        public void TextSizesFollowTheFormatAndTheScreen()
        {
            StartMenu();
            Text name = Menu.text_softwareName, version = Menu.text_softwareVersion;
            Assert.Equal(30, name.resizeTextMaxSize);
            Assert.Equal(FontStyle.Bold, name.fontStyle);
            Assert.True(version.resizeTextForBestFit);
            Assert.Equal(14, version.resizeTextMaxSize);

            TextAutoFormatting auto = name.GetComponent<TextAutoFormatting>();
            // A format index of 7 leaves the maximum at 30, while index 1 gives the same 14 the
            // version text uses and a normal style.
            auto.formatIndex = 7;
            Player.Frame();
            Assert.Equal(30, name.resizeTextMaxSize);
            auto.formatIndex = 1;
            Player.Frame();
            Assert.Equal(14, name.resizeTextMaxSize);
            Assert.Equal(FontStyle.Normal, name.fontStyle);
        }

        [Fact]
        public void KeyFShowsAndHidesTheFpsPanel()
        {
            StartMenu();
            GameObject value = Object.FindObjectOfType<FPSCounterPanel>().TextValue.gameObject;
            Assert.False(value.activeSelf);

            Player.Act("key F");
            Player.Frame();
            Assert.True(value.activeSelf);
            // At the default 1/60 s frames the panel's value ends in 60.
            Assert.Matches(">60</color>$", value.GetComponent<Text>().text);

            Player.Act("key F");
            Player.Frame();
            Assert.False(value.activeSelf);
        }

        [Fact]
        public void PlatformCanvasAndManagersAreKeptAcrossScenesOnce()
        {
            StartMenu();
            Player.Act("click StartButton");
            Run(0.1f);
            Assert.True(SkiLoaded);
            // Each kept object and manager exists exactly once in the second scene, and again
            // after Escape reloads the menu, so returning to the menu must not create duplicates.
            Assert.Single(Object.FindObjectsOfType<DontDestroyOnLoad>());
            Assert.Single(Object.FindObjectsOfType<StaticVR_Manager>());
            Assert.Single(Object.FindObjectsOfType<MotionVR_Manager>());
            Assert.Single(Object.FindObjectsOfType<Settings>());

            Player.Act("key Escape");
            Run(0.1f);
            Assert.False(SkiLoaded);
            Assert.Single(Object.FindObjectsOfType<MainMenu>());
            Assert.Single(Object.FindObjectsOfType<DontDestroyOnLoad>());
            Assert.Single(Object.FindObjectsOfType<StaticVR_Manager>());
            Assert.Single(Object.FindObjectsOfType<MotionVR_Manager>());
            Assert.Single(Object.FindObjectsOfType<Settings>());
        }

        [Fact]
        public void FeatureListNamesMotionVRWithItsId()
        {
            // Exactly one feature must carry this ID.
            Assert.Equal("MotionVR", QLMFeatures.GetAllFeaturesList().Single(f => f.ID == "FeatureID_3_4").name);
        }

        [Fact]
        public void MaterialFactoryCachesOneMaterialPerShaderAndDisposesThem()
        {
            // The shader is created first so that the factory can find it by name.
            new Shader("Hidden/Post FX/Bloom");
            MaterialFactory factory = new MaterialFactory();
            Material bloom = factory.Get("Hidden/Post FX/Bloom");
            Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
            Assert.Equal("PostFX - Bloom", bloom.name);
            Assert.Equal(HideFlags.DontSave, bloom.hideFlags);
            // A name with no shader throws rather than returning a material.
            Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));

            factory.Dispose();
            Player.Frame();
            // Unity destroys objects at the end of the frame and its overloaded equality reports a
            // destroyed object as null, hence the frame before this check.
            Assert.True(bloom == null);
            // After disposal the cache starts empty, so a new material is made.
            Material again = factory.Get("Hidden/Post FX/Bloom");
            Assert.NotSame(bloom, again);
        }

        [Fact]
        public void VRCursorFollowsTheMouseOntoStartAndClicksIt()
        {
            StartMenu();
            Player.Act("mouse 960 640");
            Run(0.05f);
            Player.Act("press");
            Run(0.05f);
            // A press with the cursor at y 640 does not start the scene.
            Assert.False(SkiLoaded);

            // Quit's trigger reaches over Start's: the cursor crosses both, then leaves Quit first.
            Object.FindObjectsOfType<Button>().Single(b => b.name == "QuitButton").GetComponent<BoxCollider>().size = new Vector3(1, 3.6f, 1);
            foreach (string y in new[] { "400", "500", "540" })
            {
                Player.Act("mouse 960 " + y);
                Run(0.05f);
            }
            // The press must still start the scene after the cursor left Quit's trigger while
            // staying inside Start's.
            Player.Act("press");
            Run(0.05f);
            Assert.True(SkiLoaded);
        }

        [Fact]
        public void UpArrowSpinsTheWheelUpToItsCapAndTheMotionAmountFollows()
        {
            StartMenu();
            ExampleWheelController wheel = Object.FindObjectOfType<ExampleWheelController>();
            Rigidbody body = wheel.GetComponent<Rigidbody>();
            Func<float> motion = () => wheel.motionVectorRenderer.material.GetFloat(Shader.PropertyToID("_MotionAmount"));

            Player.Act("hold UpArrow");
            Run(0.5f);
            Assert.InRange(body.angularVelocity.x, -20f, -10f);
            // Holding Up for 0.5 s gives an angular velocity between -10 and -20, and the motion
            // amount is -ωx / 100, between 0.1 and 0.2.
            Assert.Equal(-body.angularVelocity.x / 100f, motion(), 4);

            Run(4f);
            Assert.Equal(-100f, body.angularVelocity.x, 3);
            // At the cap of -100 the ratio would be 1, yet the amount reads 0.25, so the amount
            // stops rising before the wheel does.
            Assert.Equal(0.25f, motion());
        }
    }
}
