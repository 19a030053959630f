/*
 * Abstract base for a motion platform backend that keeps the current and wanted modifiers,
 * settings and status flags. It offers virtual start, stop and send routines that derived classes
 * can override.
 */
using System.Collections;

namespace LorreNix.PlatformPackage.MotionVR
{
    [System.Serializable]
    public abstract class MotionVR_System
    {
        protected LogicalModifiers _currentLogicalModifiers;
        protected LogicalModifiers _wantedLogicalModifiers;

        //  Misc
        public MotionVR_Settings motionVR_Settings;

        //  Sub-states
        public bool isPlatformStarted;
        public bool isPlatformConnected;
        public bool isPlatformInitialized;
        public bool isPlatformInitializing;

        // Methods
        virtual internal IEnumerator StartPlatform() { MotionVR_Manager.instance.isActive = false; yield break; }
        virtual internal IEnumerator StopPlatform(bool leaveOnStop) { MotionVR_Manager.instance.isActive = false; yield break; }
        virtual internal void StopPlatformEditor() { MotionVR_Manager.instance.isActive = false; }

        virtual internal void SendModifierToPlatform(LogicalModifiers logicalModifiers)
        {
            // Only records the requested modifiers; nothing in this base class passes them on
            // further.
            _wantedLogicalModifiers = logicalModifiers;
        }
    }
}
