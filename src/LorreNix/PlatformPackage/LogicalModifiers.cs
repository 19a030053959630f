/*
 * Pitch, roll and heave values clamped to -1..1 through the lowercase properties. Supports
 * interpolation, roll inversion and a 2D view where x is roll and y is pitch.
 */
using System;
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    [Serializable]
    public class LogicalModifiers
    {
        /// <summary>
        /// Center and Zero are identical, and each builds a new instance on every access.
        /// </summary>
        public static LogicalModifiers Center => new LogicalModifiers(0f, 0f, 0f);
        public static LogicalModifiers Zero => new LogicalModifiers(0f, 0f, 0f);

        /// <summary>
        /// The public fields skip the clamp; only the properties and the constructor enforce -1..1.
        /// </summary>
        public float Pitch;
        public float pitch
        {
            get { return Pitch; }
            set { Pitch = Mathf.Clamp(value, -1f, 1f); }
        }

        public float Roll;
        public float roll
        {
            get { return Roll; }
            set { Roll = Mathf.Clamp(value, -1f, 1f); }
        }

        public float Heave;  
        public float heave
        {
            get { return Heave; }
            set { Heave = Mathf.Clamp(value, -1f, 1f); }
        }

        public LogicalModifiers(float pitch, float roll, float heave)
        {
            this.pitch = pitch;
            this.roll = roll;
            this.heave = heave;
        }

        internal Vector2 ToVector2()
        {
            return new Vector2(Roll, Pitch);
        }

        internal Vector2 ToNormalizedVector2()
        {
            // Maps -1..1 to 0..1; for example, roll -1 and pitch 0.5 give (0, 0.75).
            return (ToVector2() + Vector2.one) / 2;
        }

        public static LogicalModifiers Lerp(LogicalModifiers origin, LogicalModifiers destination, float t)
        {
            // Mathf.Lerp clamps t to 0..1, and the constructor clamps each result.
            return new LogicalModifiers(
                    Mathf.Lerp(origin.pitch, destination.pitch, t),
                    Mathf.Lerp(origin.roll, destination.roll, t),
                    Mathf.Lerp(origin.heave, destination.heave, t)
                );
        }

        public LogicalModifiers InvertedRoll()
        {
            return new LogicalModifiers(Pitch, -Roll, Heave);
        }

        public override string ToString()
        {
            return "LogicalModifiers{" + "Pitch:" + Pitch + ";" + "Roll:" + Roll + ";" + "Heave:" + Heave + "}";
        }
    }
}
