/*
 * Fades or hides a gate's renderers as the main camera comes near it, then shows them again after
 * a delay. Distances along world x and z are measured separately each frame. Alpha is written into
 * each renderer's material.
 */
using System.Collections.Generic;
using UnityEngine;

public class GateVisibilityManager : MonoBehaviour
{
    private float lastTimeHidden = 0;
    [SerializeField]
    private float distanceHide = 3;

    [SerializeField]
    private float distanceHorizontalHide = 1;

    [SerializeField]
    private List<MeshRenderer> renderers = new List<MeshRenderer>();

    /// <summary>
    /// minAlpha only ever goes down in this class, so a fade is applied only when it is lower than
    /// any earlier one.
    /// </summary>
    private float minAlpha = 1;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        var xDistance = Mathf.Abs(this.transform.position.x - Camera.main.transform.position.x);
        var zDistance = Mathf.Abs(this.transform.position.z - Camera.main.transform.position.z);

        // This is the close lane: the camera is within distanceHorizontalHide (1) of the gate on
        // z.
        if (zDistance <= distanceHorizontalHide)
        {
            // Gate à proximité directe :

            // Distance < moitié
            if (xDistance <= distanceHide * 2)
            {
                // Within 3 on x the gate is hidden outright. Between 3 and 6 the alpha is (x - 3)
                // / 3, so x = 4.5 gives 0.5.
                if (xDistance <= distanceHide)
                {
                    SetRenderersVisibility(false);
                    lastTimeHidden = Time.time;
                    minAlpha = 0;
                }
                else
                {
                    var newMinAlpha = (xDistance - distanceHide) / distanceHide;
                    if (newMinAlpha < minAlpha)
                    {
                        SetRenderersAlpha(newMinAlpha);
                        SetRenderersVisibility(true);
                        lastTimeHidden = Time.time;
                        minAlpha = newMinAlpha;
                    }
                }
            }
            else
            {
                // Will be showing after the gate.
                if (this.transform.position.x < -50)
                {
                    // The gate is shown again only for gates past x -50, and only 2.5 s after the
                    // last hide or fade.
                    if (Time.time - lastTimeHidden > 2.5f)
                    {
                        SetRenderersAlpha(1);
                        SetRenderersVisibility(true);
                    }
                }
            }
        }
        else
        {
            // Gate plus loin :
            if (zDistance <= (distanceHorizontalHide) * 3 && xDistance <= distanceHide * 2)
            {
                // In the side band, 1 < z <= 3 with x <= 6, the alpha is (z - 1) / 2. For example,
                // z = 2 gives 0.5.
                var newMinAlpha = (zDistance - distanceHorizontalHide) / ((distanceHorizontalHide) * 2);
                // Distance x3
                if (newMinAlpha < minAlpha)
                {
                    SetRenderersAlpha(newMinAlpha);
                    SetRenderersVisibility(true);
                    lastTimeHidden = Time.time;
                    minAlpha = newMinAlpha;
                }

            }
            else
            {
                // Hors from close :
                if (Time.time - lastTimeHidden > 4.5f)
                {
                    SetRenderersAlpha(1);
                    SetRenderersVisibility(true);
                }

            }
        }


    }

    private void FixedUpdate()
    {

    }

    void SetRenderersVisibility(bool b)
    {
        foreach (var r in renderers)
            r.enabled = b;

    }

    void SetRenderersAlpha(float alpha)
    {
        // Reading .material gives each renderer its own material instance. Only alpha changes and
        // RGB is kept.
        foreach (var r in renderers)
            r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, alpha);

    }
}
