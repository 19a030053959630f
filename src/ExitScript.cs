/*
 * When Escape is pressed or ExitSki is called, play stops. The application then quits if a gp.lock
 * file exists in the folder above the data path, and loads the Menu scene otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitScript : MonoBehaviour
{


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitSki();
        }
    }

    public void ExitSki()
    {

        InputManager.instance.playing = false;

        if (System.IO.File.Exists(Application.dataPath + "/../gp.lock")) { 
            Application.Quit();
            Debug.Log("Application closed");
        } else {
            SceneManager.LoadScene("Menu");
        }
    }
}
