using UnityEngine;

/// <summary>
/// Singleton kept across scenes: the settings of the ski run. The keys of settings.cfg with the
/// same names replace the defaults.
/// </summary>
public class Variables : MonoBehaviour
{
    public static Variables instance = null;

    [Tooltip("Show the hint arrows of the gates")]
    public bool GateHints = true;
    [Tooltip("Largest distance on z between the skier and a gate for the gate to count")]
    public float GateWidth = 2;
    [Tooltip("Master volume slider value (80 = 0 dB)")]
    public float MainVolume = 80;
    [Tooltip("Session duration in seconds (0 = no limit)")]
    public float session_duration = 0;

    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
            transform.SetParent(null);
            Load();
        }
        else
        {
            Destroy(this.gameObject);
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Load()
    {
        if (Settings.instance == null)
            return;

        if (Settings.Exists("GateHints"))
            GateHints = Settings.GetBool("GateHints");
        if (Settings.Exists("GateWidth"))
            GateWidth = Settings.GetFloat("GateWidth");
        if (Settings.Exists("MainVolume"))
            MainVolume = Settings.GetFloat("MainVolume");
        if (Settings.Exists("session_duration"))
            session_duration = Settings.GetFloat("session_duration");
    }
}
