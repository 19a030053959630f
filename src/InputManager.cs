using System.Collections.Generic;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

/// <summary>
/// The skier: StaticVR's smoothed axis moves the camera down the slope (towards -x) and steers it
/// along z, and tilts it as the skier leans (MotionVR_Controller on that camera moves the platform).
/// Counts the gates the camera passes, and tells when it rides a bump.
/// </summary>
public class InputManager : MonoBehaviour
{
    public static InputManager instance = null;

    [Tooltip("The skier's camera (tagged MainCamera)")]
    public Camera Cam;
    [Tooltip("Speed down the slope when leaning fully forward, in m/s")]
    public float MaxSpeed = 10;
    [Tooltip("Speed along z when leaning fully to one side, in m/s")]
    public float SteeringSpeed = 5;
    [Tooltip("Pitch of the camera down the slope when leaning fully forward, in degrees")]
    public float MaxPitch = 10;
    [Tooltip("Roll of the camera into the turn when leaning fully to one side, in degrees")]
    public float MaxRoll = 10;

    [Tooltip("Set by the start button, cleared on exit")]
    public bool playing;
    public bool HasBegan;
    public float XAxis;
    public float YAxis;
    [Tooltip("0 to 1, from leaning forward")]
    public float ComputedVerticalSpeed;
    public bool IsOnBump;
    public bool IsOnBumpEnd;

    // IsOnBumpEnd lasts as long as the sound of leaving a bump (AudioManager.LeaveBumpSound).
    const float BumpEndDuration = 0.1f;
    float bumpEndTime;
    List<ArrowManager> gatesAhead = new List<ArrowManager>();
    float yaw;

    void Awake()
    {
        instance = this;
        if (Cam == null)
            Cam = Camera.main;
    }

    void Start()
    {
        yaw = Cam.transform.localEulerAngles.y;
        foreach (ArrowManager gate in FindObjectsOfType<ArrowManager>())
        {
            if (gate.transform.position.x < Cam.transform.position.x)
                gatesAhead.Add(gate);
        }
    }

    // Called by the start button of the ski scene.
    public void StartPlaying()
    {
        playing = true;
        Debug.Log("<color=#3C8CE6><b>[InputManager]</b></color> Run started");
    }

    void Update()
    {
        Vector2 axis = StaticVR_Manager.Input.GetAxis(true);
        XAxis = axis.x;
        YAxis = axis.y;

        if (playing)
        {
            HasBegan = true;
            ComputedVerticalSpeed = Mathf.Clamp01(YAxis);
            // Leaning right (XAxis > 0) moves the skier right: +z when looking towards -x.
            Cam.transform.position += new Vector3(-ComputedVerticalSpeed * MaxSpeed, 0, XAxis * SteeringSpeed) * Time.deltaTime;
            CountPassedGates();
        }
        else
        {
            ComputedVerticalSpeed = 0;
        }
        // Pitched down the slope as the skier leans forward, rolled into the turn (right side down
        // when steering right); level when not playing.
        Cam.transform.localEulerAngles = new Vector3(ComputedVerticalSpeed * MaxPitch, yaw, playing ? -XAxis * MaxRoll : 0);

        if (IsOnBumpEnd && Time.time - bumpEndTime >= BumpEndDuration)
        {
            IsOnBump = false;
            IsOnBumpEnd = false;
        }
    }

    // A gate counts once the camera passes its x, and is validated when the camera is within
    // GateWidth of it on z (the rule that turns its arrow green).
    void CountPassedGates()
    {
        for (int i = gatesAhead.Count - 1; i >= 0; i--)
        {
            ArrowManager gate = gatesAhead[i];
            if (gate == null)
            {
                gatesAhead.RemoveAt(i);
            }
            else if (Cam.transform.position.x <= gate.transform.position.x)
            {
                gatesAhead.RemoveAt(i);
                GameManager.IncrementGatesTotal();
                if (Mathf.Abs(gate.transform.position.z - Cam.transform.position.z) < Variables.instance.GateWidth)
                    GameManager.IncrementGatesValidated();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Bump")
        {
            IsOnBump = true;
            IsOnBumpEnd = false;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Bump")
        {
            IsOnBumpEnd = true;
            bumpEndTime = Time.time;
        }
    }
}
