using System.Linq;
using I2.Loc;
using LorreNix;
using LorreNix.FPSCounter;
using LorreNix.Formatting;
using LorreNix.LocalLocalizationManager;
using LorreNix.Menu;
using LorreNix.MovingPanel;
using LorreNix.PlatformPackage;
using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.Recorder;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Start.SceneTools;

namespace Start
{
    /// <summary>The Menu scene (build index 0): managers, the platform settings canvas, the menu.</summary>
    public static class MenuScene
    {
        public static void Build()
        {
            // Managers kept across scenes.
            GameObject settings = Make("Settings", null, typeof(Settings), typeof(Language), typeof(GlobalSettings), typeof(DataRecorder));
            FormatManager formats = Add<FormatManager>("FormatManager");
            formats.dontDestroyOnLoad = true;
            formats.formatTypes.Add(new Format { formatName = "Title", fontSize = 30, fontStyle = FontStyle.Bold });
            formats.formatTypes.Add(new Format { formatName = "Normal", fontSize = 14 });
            Add<MotionVR_Manager>("MotionVR_Manager");
            Add<StaticVR_Manager>("StaticVR_Manager");

            Transform menuCamera = Make("MenuCamera", null, typeof(Camera)).transform;
            menuCamera.gameObject.tag = "MainCamera";
            menuCamera.position = new Vector3(0, 1.7f, 0);
            MotionVR_Controller motionController = Add<MotionVR_Controller>("MotionVR_Controller");
            motionController.targetTransform = menuCamera;
            motionController.basePosition = menuCamera.position;
            Add<StaticVR_Controller>("StaticVR_Controller");

            BuildPlatformCanvas();
            BuildMenuCanvas(motionController, settings.GetComponent<DataRecorder>());
            BuildCursorAndWheel();
        }

        static void BuildPlatformCanvas()
        {
            Transform canvas = Make("PlatformCanvas", null, typeof(Canvas), typeof(DontDestroyOnLoad)).transform;

            // The settings panel: its tabs wake before it hides them (its manager is added last).
            RectTransform settingsPanel = Make("SettingsPanel", canvas).GetComponent<RectTransform>();
            settingsPanel.sizeDelta = new Vector2(1200, 700);
            Transform headerBar = Make("Headers", settingsPanel).transform;
            Toggle[] headers = { Add<Toggle>("Header_StaticVR", headerBar), Add<Toggle>("Header_MotionVR", headerBar), Add<Toggle>("Header_Information", headerBar) };
            Button settingsButton = Button("SettingsButton", canvas, null);

            // StaticVR tab.
            StaticVR_UIManager staticUI = Fill(Add<StaticVR_UIManager>("StaticVRPanel", settingsPanel));
            staticUI.mainPanel = staticUI.gameObject;
            Range(staticUI.Slider_Smoothness, 0.05f, 2f);
            Range(staticUI.Slider_Sensitivity, 0.1f, 3f);
            staticUI.Slider_Smoothness.onValueChanged.AddListener(staticUI.SetSmoothness);
            staticUI.Slider_Sensitivity.onValueChanged.AddListener(staticUI.SetSensitivity);
            staticUI.ButtonPlatformState.onClick.AddListener(staticUI.Activate);
            Button("TareButton", staticUI.transform, staticUI.Tare, "Tare");
            staticUI.graphicsGameObjects = new Component[] { staticUI.lineRendererRaw_AP, staticUI.lineRendererRaw_ML, staticUI.lineRendererSmooth_AP, staticUI.lineRendererSmooth_ML, staticUI.Text_Graphics,
                staticUI.Text_RaxData2, staticUI.Text_SmoothData, staticUI.Text_FrontLabel, staticUI.Text_RearLabel, staticUI.Text_LeftLabel, staticUI.Text_RightLabel }.Select(c => c.gameObject).ToArray();
            staticUI.portStateGameObjects = new[] { staticUI.Text_PortsState.gameObject, staticUI.Text_PortsStateTitle.gameObject };
            Under(staticUI.PopUpDisconnected.transform, staticUI.Text_PopUpDisconnectedHeader, staticUI.Text_PopUpDisconnedtedLabel);
            Under(staticUI.PopUpTare.transform, staticUI.Text_PopUpTareHeader, staticUI.Text_PopUpTareLabel);
            Under(staticUI.informationPanel, staticUI.informationPanelTitle, staticUI.informationPanelContent);
            Under(staticUI.ButtonPlatformState, staticUI.Text_searchButton);
            staticUI.informationPanel.gameObject.SetActive(false);
            headers[0].onValueChanged.AddListener(staticUI.gameObject.SetActive);

            // MotionVR tab.
            GameObject motionPanel = Make("MotionVRPanel", settingsPanel);
            MotionVR_UIManager motionUI = motionPanel.AddComponent<MotionVR_UIManager>();
            motionUI.SliderGlobal = Slider("AmplitudeSlider", motionPanel.transform, 0f, 1f, 1f);
            Fill(Add<MotionVR_AxisFeedBack>("AxisFeedBack", motionPanel.transform));
            Fill(Add<MotionVR_UI_FactorSettings>("FactorSettings", motionPanel.transform));
            headers[1].onValueChanged.AddListener(motionPanel.SetActive);

            // Information tab.
            InformationPanel_UIManager information = Fill(Add<InformationPanel_UIManager>("InformationPanel", settingsPanel));
            information.Button_StopRecording.AddComponent<Button>().onClick.AddListener(information.StopRecording);
            information.Toggle_EnableDeveloperOptions.onValueChanged.AddListener(information.ToggleDeveloperOptions);
            information.Toggle_DisplayGraphics.onValueChanged.AddListener(information.ToggleShowGraphics);
            information.Toggle_DisplayState.onValueChanged.AddListener(information.TogglePortsState);
            Add<Text>("BrowseLabel", information.Button_Browse.transform);
            information.Button_Browse.onClick.AddListener(information.BrowseAndSetFolder);
            information.startRecordingButton.onClick.AddListener(information.StartRecording);
            Under(information.Button_StopRecording.transform, information.Text_StopRecording);
            headers[2].onValueChanged.AddListener(information.gameObject.SetActive);

            // Sub-panels, always in view.
            SubPlatformPanel_UIManager sub = Add<SubPlatformPanel_UIManager>("SubPlatformPanel", canvas);
            sub.StaticVRSubPanel = Make("StaticVRSubPanel", sub.transform);
            StaticVR_SubUIManager staticSub = Fill(Add<StaticVR_SubUIManager>("GeneralPanel", sub.StaticVRSubPanel.transform));
            Set(staticSub, "_isVisible", true);
            Button("SubTareButton", staticSub.transform, staticSub.Tare, "Tare");
            sub.MotionVRSubPanel = Make("MotionVRSubPanel", sub.transform);
            MotionVR_SubUIManager motionSub = Fill(Add<MotionVR_SubUIManager>("GeneralPanel", sub.MotionVRSubPanel.transform));
            Set(motionSub, "_isVisible", true);
            motionSub.SliderGlobal.value = 1f;
            Button("PresetLow", motionSub.transform, () => motionSub.LoadAmplitudePreset(0.25f), "25%");
            Button("PresetMedium", motionSub.transform, () => motionSub.LoadAmplitudePreset(0.5f), "50%");
            Button("PresetHigh", motionSub.transform, () => motionSub.LoadAmplitudePreset(1f), "100%");

            EmergencyButtons_UIManager emergency = Fill(Add<EmergencyButtons_UIManager>("EmergencyButtons", canvas));
            Button stop = Button("EmergencyStop", emergency.transform, emergency.SetEmergencyStop);
            Button release = Button("EmergencyRelease", emergency.transform, emergency.StopEmergencyStop);
            Under(emergency.emergencyPopUp.transform, emergency.emergencyPanelHeader, emergency.emergencyPanelContent);
            emergency.emergencyStopButtons = new[] { stop };
            emergency.restartButtons = new[] { release };
            emergency.emergencyStopButtonLabels = new[] { stop.GetComponentInChildren<Text>() };
            emergency.emergencyReleaseButtonLabels = new[] { release.GetComponentInChildren<Text>() };

            InformationPanel_SubUIManager recording = Fill(Add<InformationPanel_SubUIManager>("RecordingIndicator", canvas));
            Under(recording.RecordingPanel.transform, recording.Text_Recording, recording.Image_Rec);
            FPSCounterPanel fps = Add<FPSCounterPanel>("FPSCounter", canvas);
            fps.TextValue = Add<Text>("FPSValue", fps.transform);

            // The headers are tabs, all on so that every panel wakes: their group starts after the panels and keeps the first.
            ToggleGroup tabs = headerBar.gameObject.AddComponent<ToggleGroup>();
            foreach (Toggle header in headers) { header.isOn = true; header.group = tabs; }

            MainPlatformPanel_UIManager main = canvas.gameObject.AddComponent<MainPlatformPanel_UIManager>();
            main.settingsPanel = settingsPanel;
            main.headers = headers;
            main.openOrCloseButton = main.openOrCloseButtonPanel = settingsButton;
            settingsButton.onClick.AddListener(main.OpenOrClose);
            main.openOrCloseButton_Image = Make("SettingsButtonArrow", settingsButton.transform).GetComponent<RectTransform>();
        }

        static void Range(Slider slider, float min, float max)
        {
            slider.minValue = min;
            slider.maxValue = max;
        }

        static void BuildMenuCanvas(MotionVR_Controller motionController, DataRecorder recorder)
        {
            Transform canvas = Make("MenuCanvas", null, typeof(Canvas)).transform;
            Transform prefabs = Make("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            MainMenu menu = Fill(canvas.gameObject.AddComponent<MainMenu>());
            menu.softwareLogo = new Sprite { name = "Logo" };
            menu.softwareNameEnglish = "Ski";
            menu.softwareNameFrench = "Ski";
            menu.softwareVersion = "1.0.0";
            menu.productUID_static = "SKI-{v1}{v2}{v3}";
            menu.text_softwareName.gameObject.AddComponent<TextAutoFormatting>().formatIndex = 0;
            menu.text_softwareVersion.gameObject.AddComponent<TextManualFormatting>();

            // Left panel: one button a menu, and their panels.
            UI_LeftPanel leftPanel = Add<UI_LeftPanel>("LeftPanel", canvas);
            Transform panels = Make("Panels", canvas).transform;
            leftPanel.content = panels.gameObject;
            menu.content_button = leftPanel.transform;
            menu.content_panel = panels;

            Button template = Button("MenuButton", prefabs, null);
            UI_Button uiButton = template.gameObject.AddComponent<UI_Button>();
            uiButton.color = Color.white;
            uiButton.colorHover = Color.yellow;
            uiButton.colorActive = Color.green;
            template.onClick.AddListener(uiButton.SetClick);
            menu.template_button = template.gameObject;
            menu.template_panel = Make("MenuPanel", prefabs);
            Add<Text>("Description", menu.template_panel.transform);

            GameObject shortcuts = Make("ShortcutsPanel", prefabs);
            UI_Raccourcis carousel = shortcuts.AddComponent<UI_Raccourcis>();
            carousel.content = Make("Pages", shortcuts.transform);
            for (int i = 1; i <= 3; i++) Add<Text>("Shortcut" + i, carousel.content.transform).text = "Shortcut " + i;
            carousel.leftArrow = Button("PreviousShortcut", shortcuts.transform, carousel.Previous, "<").gameObject;
            carousel.rightArrow = Button("NextShortcut", shortcuts.transform, carousel.Next, ">").gameObject;
            menu.template_panelShotcuts = shortcuts;

            menu.AddNewMenu("Exercise");
            menu.AddNewMenu("Informations");
            menu.AddNewShortcuts("Shortcuts");

            // Start and quit.
            Button start = Button("StartButton", canvas, () => motionController.StartButton(1));
            LocalLocalizationComponent startLabel = start.GetComponentInChildren<Text>().gameObject.AddComponent<LocalLocalizationComponent>();
            startLabel.EN = "Start";
            startLabel.FR = "Démarrer";
            Button quit = Button("QuitButton", canvas, menu.QuitButton);
            LocalLocalizationComponent quitLabel = quit.GetComponentInChildren<Text>().gameObject.AddComponent<LocalLocalizationComponent>();
            quitLabel.EN = "Quit";
            quitLabel.FR = "Quitter";
            start.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            start.transform.position = new Vector3(9.6f, 4.4f, 0);
            quit.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            quit.transform.position = new Vector3(9.6f, 2.4f, 0);

            PatientManager_AutoStart_Menu autoStart = Add<PatientManager_AutoStart_Menu>("AutoStartOverlay", canvas);
            autoStart.gameObject.AddComponent<Image>();
            autoStart.startButton = start;

            QuitManager quitManager = Add<QuitManager>("QuitManager");
            quitManager.menuSceneIndex = 0;
            quitManager.BeforeApplicationQuit.AddListener(recorder.StopRecording);

            // The sliding panel of the change log, with its rotated button text.
            MP_MovingPanelScript moving = Fill(Add<MP_MovingPanelScript>("ChangeLogPanel", canvas));
            moving.Panel_main.sizeDelta = new Vector2(400, 600);
            Button toggle = Button("ChangeLogButton", moving.transform, moving.ToggleOpening, "Change log");
            toggle.GetComponentInChildren<Text>().gameObject.AddComponent<MP_ButtonTextFitter>();
        }

        static void BuildCursorAndWheel()
        {
            VRCursor cursor = Add<VRCursor>("VRCursor");
            cursor.xSens = cursor.ySens = 0.01f;
            cursor.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);

            ExampleWheelController wheel = Add<ExampleWheelController>("Wheel");
            wheel.gameObject.AddComponent<Rigidbody>();
            wheel.acceleration = 30f;
            wheel.motionVectorRenderer = wheel.gameObject.AddComponent<MeshRenderer>();
            wheel.motionVectorRenderer.sharedMaterial = new Material(new Shader("Hidden/Post FX/Motion Vectors"));
            wheel.transform.position = new Vector3(0, 0, 20);
        }
    }
}
