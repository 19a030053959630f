/*
 * Integer pitch, roll and heave. The lowercase properties pass straight through to the fields,
 * with no clamping, unlike LogicalModifiers.
 */
using System;
using UnityEngine;

namespace LorreNix.PlatformPackage
{
    [Serializable]
    public class LogicalValues
    {
        public int Pitch;
        public int pitch
        {
            get { return Pitch; }
            set { Pitch = value; }
        }

        public int Roll;
        public int roll
        {
            get { return Roll; }
            set { Roll = value; }
        }

        public int Heave;
        public int heave
        {
            get { return Heave; }
            set { Heave = value; }
        }

        /// <summary>
        /// Any int is accepted, including negative values.
        /// </summary>
        public LogicalValues(int pitch, int roll, int heave)
        {
            this.pitch = pitch;
            this.roll = roll;
            this.heave = heave;
        }
    }
}
