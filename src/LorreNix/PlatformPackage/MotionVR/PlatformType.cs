namespace LorreNix.PlatformPackage.MotionVR
{
    /// <summary>
    /// Platform driven by MotionVR. MotionVR.settings stores it as a number, and a new settings
    /// object means None.
    /// </summary>
    public enum PlatformType
    {
        None = 0,
        StaticVR,
        MotionSystem_PS_2RM_150,
        MotionSystem_PS_3TM_1000,
        ProSimu_P5MP
    }
}
