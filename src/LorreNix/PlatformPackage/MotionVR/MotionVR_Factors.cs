/*
 * Holds six per-direction scaling factors for the MotionVR platform, each meant to stay between 0
 * and 1. The public fields carry Range attributes, so Unity's Inspector shows them as 0–1 sliders.
 * The lowercase properties read the same fields and clamp any written value with Mathf.Clamp01,
 * while code that writes the fields directly skips that clamping.
 */
using System;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

namespace LorreNix.PlatformPackage.MotionVR
{
    [System.Serializable]
    public class MotionVR_Factors
    {
        [Range(0.0f, 1.0f)]
        public float Factor_Left = 1.0f;

        [Range(0.0f, 1.0f)]
        public float Factor_Right = 1.0f;

        [Range(0.0f, 1.0f)]
        public float Factor_Front = 1.0f;

        [Range(0.0f, 1.0f)]
        public float Factor_Rear = 1.0f;

        [Range(0.0f, 1.0f)]
        public float Factor_Up = 1.0f;

        [Range(0.0f, 1.0f)]
        public float Factor_Down = 1.0f;

        public float factor_Left { 
            get { return Factor_Left; }
            // Clamp01 turns -0.3 into 0 and 1.7 into 1, so values set through code stay within the
            // Inspector's range.
            set { Factor_Left = Mathf.Clamp01(value); }
        }
        public float factor_Right {
            get { return Factor_Right; }
            set { Factor_Right = Mathf.Clamp01(value); }
        }
        public float factor_Front {
            get { return Factor_Front; }
            set { Factor_Front = Mathf.Clamp01(value); }
        }
        public float factor_Rear {
            get { return Factor_Rear; }
            set { Factor_Rear = Mathf.Clamp01(value); }
        }
        public float factor_Up {
            get { return Factor_Up; }
            set { Factor_Up = Mathf.Clamp01(value); }
        }
        public float factor_Down {
            get { return Factor_Down; }
            set { Factor_Down = Mathf.Clamp01(value); }
        }
    }
}
