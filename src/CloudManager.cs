/*
 * Sets the sky animation's wind speed every frame to five times the player's computed vertical
 * speed plus the fixed CloudsSpeed. For example, a speed of 2 with CloudsSpeed 8 gives 18.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour
{
    [Tooltip("Script where player speed is processed")]
    public InputManager SpeedManager;
    [Tooltip("Script where clouds speed is processed")]
    public TOD_Animation CloudsSpeedManager;
    [Tooltip("8 seems good for a wind effect")]
    [Range(0, 10)]
    public int CloudsSpeed;

    // Update is called once per frame
    void Update()
    {
        CloudsSpeedManager.WindSpeed = SpeedManager.ComputedVerticalSpeed * 5 + CloudsSpeed;
    }
}
