using LorreNix.PlatformPackage.MotionVR;
using LorreNix.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Start.SceneTools;

namespace Start
{
    /// <summary>The Ski scene (build index 1): the skier's camera, the gates down the slope (towards
    /// -x), bumps, balloons, clouds, sounds and the run's interface.</summary>
    public static class SkiScene
    {
        public static void Build()
        {
            Add<Variables>("Variables");

            // The skier.
            Camera camera = Add<Camera>("SkierCamera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1.7f, 0);
            camera.transform.localEulerAngles = new Vector3(0, -90, 0);
            camera.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            InputManager skier = camera.gameObject.AddComponent<InputManager>();
            skier.Cam = camera;
            MotionVR_Controller motion = camera.gameObject.AddComponent<MotionVR_Controller>();
            motion.targetTransform = camera.transform;
            motion.basePosition = camera.transform.position;
            Add<StaticVR_Controller>("StaticVR_Controller");

            Camera secondScreen = Add<Camera>("SecondScreenCamera");
            MultidisplayManager displays = Add<MultidisplayManager>("MultidisplayManager");
            displays.mainCamera = camera.transform;
            displays.secondScreenCamera = secondScreen.transform;

            // The run's interface.
            Transform canvas = Make("SkiCanvas", null, typeof(Canvas)).transform;
            UISkiManager ui = Add<UISkiManager>("UISkiManager", canvas);
            ui.ScoreText = Add<Text>("Score", canvas);
            Add<GameManager>("GameManager");
            ExitScript exit = Add<ExitScript>("ExitScript");
            Button start = Button("StartButton", canvas, skier.StartPlaying, "Start");
            Button("ExitButton", canvas, exit.ExitSki, "Exit");
            PatientManager_AutoStart_Exercice autoStart = Fill(Add<PatientManager_AutoStart_Exercice>("AutoStart", canvas));
            autoStart.AutoStartEnabled = true;
            autoStart.startButton = start;
            Under(autoStart.canvas.transform, autoStart.timeBeforeStartText, autoStart.timerClockwise);

            // Sounds.
            AudioManager audio = Add<AudioManager>("AudioManager");
            audio.Master = new AudioMixer { name = "Master" };
            audio.BackgroundMixer = new AudioMixerGroup { name = "Background", audioMixer = audio.Master };
            audio.SFXMixer = new AudioMixerGroup { name = "SFX", audioMixer = audio.Master };
            audio.SkiSound = AudioClip.Create("SkiSound", 44100 * 4, 1, 44100, false);
            audio.WindNoise = AudioClip.Create("WindNoise", 44100 * 8, 1, 44100, false);
            audio.VolumeSlider = Slider("VolumeSlider", canvas, 0, 100, 80);
            audio.VolumeSlider.onValueChanged.AddListener(audio.SetVolume);

            // Gates every 30 m, left and right of the line; hints show down to x = -200.
            for (int i = 1; i <= 8; i++)
            {
                GameObject gate = Make("Gate" + i);
                gate.transform.position = new Vector3(-30 * i, 0, i % 2 == 0 ? 1.5f : -1.5f);
                GateVisibilityManager visibility = gate.AddComponent<GateVisibilityManager>();
                Set(visibility, "renderers", new System.Collections.Generic.List<MeshRenderer>
                {
                    Add<MeshRenderer>("PoleLeft", gate.transform), Add<MeshRenderer>("PoleRight", gate.transform)
                });
                ArrowManager arrow = Add<ArrowManager>("Arrow", gate.transform);
                arrow.transform.localPosition = new Vector3(0, 2.5f, 0);
                arrow.gameObject.AddComponent<SpriteRenderer>();
                arrow.arrowGreen = Color.green;
                arrow.arrowRed = Color.red;
            }

            // Bumps between the gates.
            for (int i = 1; i <= 4; i++)
            {
                GameObject bump = Make("Bump" + i, null, typeof(BoxCollider));
                bump.tag = "Bump";
                bump.transform.position = new Vector3(-45 - 60 * (i - 1), 0.5f, 0);
                BoxCollider trigger = bump.GetComponent<BoxCollider>();
                trigger.isTrigger = true;
                trigger.size = new Vector3(4, 2, 20);
            }

            for (int i = 1; i <= 3; i++) Add<BalloonIdle>("Balloon" + i).transform.position = new Vector3(-50 * i, 15, 20);

            CloudManager clouds = Add<CloudManager>("Clouds");
            clouds.SpeedManager = skier;
            clouds.CloudsSpeedManager = clouds.gameObject.AddComponent<TOD_Animation>();
            clouds.CloudsSpeed = 8;
        }
    }
}
