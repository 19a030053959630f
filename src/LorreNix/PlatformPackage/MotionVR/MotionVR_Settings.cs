/*
 * Holds the logical output range and the amplitude limits for the platform. It converts modifiers
 * into integers within that range, sending pitch, roll and heave through the same linear mapping
 * one at a time.
 */
using UnityEngine;

namespace LorreNix.PlatformPackage.MotionVR
{
    [System.Serializable]
    public class MotionVR_Settings
    {
        public int MIN_LOGICAL_VALUE = 0;       //  0 bits size
        public int MAX_LOGICAL_VALUE = 65535;   // 16 bits size

        // Amplitudes
        public float MAX_PITCH_AMPLITUDE = 10;
        public float MAX_ROLL_AMPLITUDE = 10;
        public float MAX_HEAVE_AMPLITUDE = 10;

        // Coefficients
        public float COEFFICIENT_PITCH_AMPLITUDE = 1.0f;
        public float COEFFICIENT_ROLL_AMPLITUDE = 1.0f;
        public float COEFFICIENT_HEAVE_AMPLITUDE = 1.0f;

        // Methods
        public LogicalValues ConvertModifiersToLogicalValues(LogicalModifiers logicalModifiers) {
            return new LogicalValues(
                ConvertModifierToLogicalValue(logicalModifiers.pitch, MIN_LOGICAL_VALUE, MAX_LOGICAL_VALUE),
                ConvertModifierToLogicalValue(logicalModifiers.roll, MIN_LOGICAL_VALUE, MAX_LOGICAL_VALUE),
                ConvertModifierToLogicalValue(logicalModifiers.heave, MIN_LOGICAL_VALUE, MAX_LOGICAL_VALUE)
            );
        }

        private int ConvertModifierToLogicalValue(float x, int min, int max) {
            // Maps -1..1 linearly onto min..max. With 0 and 65535, x = -1 gives 0 and x = 1 gives
            // 65535, while x = 0 gives 32767.5, which RoundToInt rounds to 32768.
            return Mathf.RoundToInt(((float) max - (float) min) * (x + 1f) / 2f + min);
        }
    }
}
