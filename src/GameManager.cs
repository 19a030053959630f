using UnityEngine;

/// <summary>
/// The counters are static, so they keep their values across scene loads.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static int GatesValidated = 0;
    public static int GatesTotal = 0;
    public static float timeElapsed = 0;
    private static bool quitTriggered = false;

    private void Update()
    {
        if (InputManager.instance.playing)
            timeElapsed += Time.deltaTime;

        // Auto quit if session_duration exceeded
        if (timeElapsed > Variables.instance.session_duration && Variables.instance.session_duration > 0 && quitTriggered == false)
        {
            quitTriggered = true;
            Application.Quit();
        }
    }

    //called when a gate is passed
    public static void IncrementGatesTotal()
    {
        GatesTotal++;
        UISkiManager.instance.SetScore();
    }

    //called when an additional gate is reached
    public static void IncrementGatesValidated()
    {
        GatesValidated++;
        UISkiManager.instance.SetScore();
    }
}
