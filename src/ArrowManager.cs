/*
 * Bobs an arrow sprite up and down and fades its color over 0.1 s toward green while the camera's
 * z is within the gate width of the arrow's z, and toward red otherwise. The arrow is hidden when
 * gate hints are off or when its world x is at or below -200.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArrowManager : MonoBehaviour
{
    public Color arrowGreen, arrowRed;
    float startHeight;
    SpriteRenderer arrowSprite;

    void Start()
    {
        startHeight = transform.localPosition.y;
        arrowSprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        arrowSprite.enabled = Variables.instance.GateHints && transform.position.x > -200;
        // This replaces the whole local position, so local x and z are zero. The height swings
        // 0.015 around the start height at 4 rad/s, which is about 0.64 cycles a second.
        transform.localPosition = Vector3.up * (startHeight + Mathf.Sin(Time.time * 4) * 0.015f);
        // A new fade coroutine starts on every frame, so several fades run side by side, each
        // lerping from the color it read at its start.
        if(Mathf.Abs(transform.position.z - InputManager.instance.Cam.transform.position.z) < Variables.instance.GateWidth)
            StartCoroutine(ChangeArrowColor(arrowGreen));
        else
            StartCoroutine(ChangeArrowColor(arrowRed));

    }


    IEnumerator ChangeArrowColor(Color newColor)
    {
        Color startColor = arrowSprite.color;
        float duration = 0.1f; // How long the lerp should take
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            arrowSprite.color = Color.Lerp(startColor, newColor, elapsedTime / duration);
            yield return new WaitForEndOfFrame();
            elapsedTime += Time.deltaTime;
        }

        // Ensure the object has exactly the target color at the end
        arrowSprite.color = newColor;
    }
}
