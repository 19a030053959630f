/*
 * Escape or a Quit call either closes the application or returns to the menu scene. The choice
 * depends on whether a gp.lock file sat beside the data folder at Start. Only when the lock is
 * present does quitting raise BeforeApplicationQuit.
 */
using UnityEngine;

using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class QuitManager : MonoBehaviour
{
    public int menuSceneIndex;

    bool _isGPLockFound = false;

    public UnityEvent BeforeApplicationQuit;

    // Use this for initialization
    void Start()
    {
        // Checked once, so a lock file created or removed later has no effect on this instance.
        _isGPLockFound = File.Exists(Application.dataPath + "/../gp.lock");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void Quit()
    {
        if (_isGPLockFound)
        {
            Application.Quit();
        }
        else
        {
            SceneManager.LoadScene(menuSceneIndex);
        }
    }

    void OnApplicationQuit()
    {
        if (_isGPLockFound)
        {
            BeforeApplicationQuit.Invoke();
        }
    }
}
