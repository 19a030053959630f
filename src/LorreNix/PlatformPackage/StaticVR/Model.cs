namespace LorreNix.PlatformPackage.StaticVR
{
    /// <summary>
    /// Force plates model, read from StaticVRModel.settings.
    /// </summary>
    public enum Model
    {
        StaticVR,
        StaticVR_3,
        MotionVR
    }
}
