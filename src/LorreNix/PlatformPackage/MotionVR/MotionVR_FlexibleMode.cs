/*
 * Serializable set of Inspector switches and 0–1 mix percentages for a flexible mode, plus a
 * helper that turns the current StaticVR input axis into platform modifiers.
 */
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

namespace LorreNix.PlatformPackage.MotionVR
{
    [System.Serializable]
    public class MotionVR_FlexibleMode
    {
        public bool isFlexibleModeEnable = false;
        public bool applyFactorsOnFlexibleModeOnly = false;

        public bool allowFlexibleModeMixAnteroPosterior = false;
        public bool allowFlexibleModeMixMedioLateral = false;

        [Range(0.0f, 1.0f)]
        public float percentageFlexibleModeMixAnteroPosterior = 0.5f;
        [Range(0.0f, 1.0f)]
        public float percentageFlexibleModeMixMedioLateral = 0.5f;

        // Methods
        public LogicalModifiers GetLogicalValuesFromStaticVRSystem() {
            // The vertical axis goes in as the first argument and the horizontal axis as the
            // second, and heave is always zero.
            Vector2 axis = StaticVR_Manager.Input.GetAxis(true);
            return new LogicalModifiers(axis.y, axis.x, 0);
        }
    }
}
