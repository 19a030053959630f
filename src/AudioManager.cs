/*
 * Runs the game's sound. A looping wind clip plays from Start, and a looping ski clip begins on
 * the first frame where input reports HasBegan. Each frame, Update writes exposed AudioMixer
 * parameters: slow Perlin drift on the wind and ski filters, ski volume and high pass taken from
 * the input axes, and short bump fades run by coroutines. Static helpers create throwaway
 * AudioSource objects. SetVolume maps the slider onto the master mixer and stores the value in
 * Variables.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance = null;
    public AudioMixer Master;
    public AudioMixerGroup BackgroundMixer;
    public AudioMixerGroup SFXMixer;
    [Tooltip("Sound of skis in the snow")]
    public AudioClip SkiSound;
    [Tooltip("Pink noise simulating wind")]
    public AudioClip WindNoise;
    [Tooltip("Slider controlling master volume")]
    public Slider VolumeSlider;
    float Timer;
    [Tooltip("Timer to change ski pitch every 'ResetTimer' seconds")]
    float ResetTimer = 5; //changing low pass and pitch of ski sound every ResetTimer seconds
    bool SkiSoundBegan;
    float localSpeed;

    void Awake()
    {
        // The first instance becomes the singleton. Later copies remove only this component and
        // leave their GameObject in place.
        if (instance == null)
            instance = this;
        else
            Destroy(this);
    }
    void Start()
    {
        VolumeSlider.value = Variables.instance.MainVolume;
        LoopSound(WindNoise, BackgroundMixer);
    }

    // Update is called once per frame
    void Update()
    {
        if (InputManager.instance.HasBegan && !SkiSoundBegan)
        {
            LoopSound(SkiSound, SFXMixer);
            SkiSoundBegan = true;
        }

        // Timer starts at 0, so the first frame only subtracts from it. The ski pitch is first set
        // on the next frame and then again every 5 seconds.
        if (Timer < 0)
        {
            // Perlin noise in 0..1 gives a ski pitch between 0.9 and 1.1.
            SFXMixer.audioMixer.SetFloat("PitchSFX", 0.9f + (Mathf.PerlinNoise(Time.time / 4, 0)) / 5);

            Timer = ResetTimer;
        }
        else Timer -= Time.deltaTime;

        // The ski low pass drifts between 2000 and 5000 every frame.
        SFXMixer.audioMixer.SetFloat("LowPassSFX", 2000 + Mathf.PerlinNoise(Time.time / 4, 0) * 3000);

        if (!InputManager.instance.IsOnBump)
        {
            // When pulling back, the ski volume is (YAxis + |XAxis|) * 15. For example, YAxis -0.5
            // and XAxis 0.2 give -4.5.
            if (InputManager.instance.YAxis < 0)
                SFXMixer.audioMixer.SetFloat("VolumeSFX", (InputManager.instance.YAxis + Mathf.Abs(InputManager.instance.XAxis)) * 15);
            else
            {
                // The larger of the sideways and forward input is used. For example, 0.5 gives
                // volume 7.5 and high pass 1000 + 4000 = 5000.
                localSpeed = Mathf.Max(Mathf.Abs(InputManager.instance.XAxis), InputManager.instance.YAxis);
                SFXMixer.audioMixer.SetFloat("VolumeSFX", localSpeed * 15);
                SFXMixer.audioMixer.SetFloat("HighPassSFX", 1000 + localSpeed * 8000);
            }
        }
        else if (InputManager.instance.IsOnBump && !InputManager.instance.IsOnBumpEnd)
        {
            // This runs on every frame spent on the bump, so a new 0.1 s fade starts each frame.
            StartCoroutine(TakeBumpSound());
        }

        else if (InputManager.instance.IsOnBump)
        {
            // This branch is reached only when IsOnBump and IsOnBumpEnd are both true.
            StartCoroutine(LeaveBumpSound());
        }


        // The wind volume drifts from -20 to 0, its low pass from 1000 to 5400, and its high pass
        // from 0 to 1000, each at a different noise rate.
        BackgroundMixer.audioMixer.SetFloat("VolumeBackground", -20 + Mathf.PerlinNoise(Time.time / 5, 0) * 20);
        BackgroundMixer.audioMixer.SetFloat("LowPassBack", 1000 + Mathf.PerlinNoise(Time.time / 10, 0) * 4400);
        BackgroundMixer.audioMixer.SetFloat("HighPassBack", Mathf.PerlinNoise(Time.time / 8, 0) * 1000);
    }

    //called to play one time a sound
    public static void PlaySound(AudioClip clip)
    {
        GameObject soundObj = new GameObject();
        AudioSource soundSource = soundObj.AddComponent<AudioSource>();

        soundSource.clip = clip;
        soundSource.Play();

        // The object is destroyed 0.1 s after the clip length, once playback has ended.
        Destroy(soundObj, soundSource.clip.length + 0.1f);
    }

    //called to create a looping sound and assign it to a given mixer
    public static void LoopSound(AudioClip clip, AudioMixerGroup mixer)
    {
        // Looping sources are never destroyed by this class, so each call adds one more playing
        // object.
        GameObject soundObj = new GameObject();
        soundObj.name = " Dynamic Audio Source";
        AudioSource soundSource = soundObj.AddComponent<AudioSource>();
        soundSource.outputAudioMixerGroup = mixer;

        soundSource.clip = clip;
        soundSource.loop = true;
        soundSource.Play();
    }

    //these next two functions are called to take leave the ski bump sound - waits 0.1 seconds. Values can be edited to change heights and timing
    public IEnumerator TakeBumpSound()
    {
        float elapsedTime = 0f;
        float time = 0.1f; // How long the lerp should take
                           // Both main changes are building up or smoothly bring down the high and low pass to a certain value for the 0.1 seconds
        float startingHighPass;
        // The current mixer values are the lerp start points, so the fade carries on from whatever
        // Update last wrote.
        SFXMixer.audioMixer.GetFloat("HighPassSFX", out startingHighPass);
        float startingLowPass;
        SFXMixer.audioMixer.GetFloat("LowPassSFX", out startingLowPass);
        float startingVolume;
        SFXMixer.audioMixer.GetFloat("VolumeSFX", out startingVolume);

        float newHighPass = 3000;
        float newLowPass = 4000;
        float newVolume = 10;

        while (elapsedTime < time)
        {
            SFXMixer.audioMixer.SetFloat("HighPassSFX", Mathf.Lerp(startingHighPass, newHighPass, elapsedTime / time));
            SFXMixer.audioMixer.SetFloat("LowPassSFX", Mathf.Lerp(startingLowPass, newLowPass, elapsedTime / time));
            SFXMixer.audioMixer.SetFloat("VolumeSFX", Mathf.Lerp(startingVolume, newVolume, elapsedTime / time));

            // Time is added before the wait, so the final pass writes a value just short of the
            // targets when elapsedTime reaches 0.1.
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator LeaveBumpSound()
    {
        float elapsedTime = 0f;
        float time = 0.1f; // How long the lerp should take
                           // main change is bringing back high pass to normal
        float startingHighPass;
        SFXMixer.audioMixer.GetFloat("HighPassSFX", out startingHighPass);
        float startingVolume;
        SFXMixer.audioMixer.GetFloat("VolumeSFX", out startingVolume);

        // Leaving a bump lerps the high pass back to 1000 and the volume to 0. The low pass is
        // left to Update.
        float newHighPass = 1000;
        float newVolume = 0;

        while (elapsedTime < time)
        {
            SFXMixer.audioMixer.SetFloat("HighPassSFX", Mathf.Lerp(startingHighPass, newHighPass, elapsedTime / time));
            SFXMixer.audioMixer.SetFloat("VolumeSFX", Mathf.Lerp(startingVolume, newVolume, elapsedTime / time));

            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    //setting master volume
    public void SetVolume(float newValue)
    {
        // The slider value is offset by 80, so slider 80 gives 0 on VolumeMaster and slider 0
        // gives -80.
        Master.SetFloat("VolumeMaster", newValue - 80);
        Variables.instance.MainVolume = newValue;
        VolumeSlider.value = newValue;
    }
}
