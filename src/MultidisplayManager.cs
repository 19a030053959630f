/*
 * Chooses at start between VR output and a two-screen setup, from the enableSecondScreenDisplay
 * entry loaded by Settings. In screen mode it turns XR off, activates the second display when one
 * exists, and attaches the second camera to the main camera; otherwise it hides the second camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public class MultidisplayManager : MonoBehaviour {

	public Transform mainCamera;
	public Transform secondScreenCamera;
	public Color debugColor = new Color(0.5f, 0.25f, 0f);
    private string debugPrefixe = string.Empty;

	void Start()
	{
		debugPrefixe = "<color=#" + ColorUtility.ToHtmlStringRGB(debugColor) + "><b>[MultiDisplay]</b></color> ";

        if ( IsMultidisplayEnabled() )
		{
			Debug.Log( debugPrefixe + "Display detected : " + Display.displays.Length);

			if ( Display.displays.Length > 1 )
			{
				// Activates display 1 at its native resolution with a 60 Hz refresh rate.
				Display.displays[1].Activate( Display.displays[1].systemWidth, Display.displays[1].systemHeight, 60 );
			}

			XRSettings.enabled = false;

			secondScreenCamera.gameObject.SetActive( true );

			// Parenting with zero local offset makes the second camera follow the main camera's
			// pose exactly.
			secondScreenCamera.SetParent( mainCamera );

			secondScreenCamera.localPosition = Vector3.zero;
			secondScreenCamera.localEulerAngles = Vector3.zero;
			secondScreenCamera.localScale = Vector3.one;

            Debug.Log(debugPrefixe + "Display screen mode!");
		}
		else
		{
			secondScreenCamera.gameObject.SetActive( false );
            Debug.Log(debugPrefixe + "Display VR mode!");
		}
	}

    private bool IsMultidisplayEnabled()
    {
        // Relies on Settings having loaded in its Awake; a missing instance or a non-boolean value
        // throws, is caught, and yields VR mode.
        try
        {
            if (Settings.Exists("enableSecondScreenDisplay"))
            {
                return Settings.GetBool("enableSecondScreenDisplay");
            }
        }
        catch (System.Exception)
        {
            Debug.Log( debugPrefixe + "Can't check for parameter : enableSecondScreenDisplay" );
        }

        return false;
    }
}
