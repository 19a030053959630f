namespace LorreNix.PlatformPackage.StaticVR
{
    /// <summary>
    /// One-byte commands sent to the K-Force plates. 9 is not among them: it is sent raw once both
    /// plates are found.
    /// </summary>
    public enum StaticVRByteCode : byte
    {
        GET_NAME = 1,
        START_DATAFLOW = 2,
        STOP_DATAFLOW = 3,
        SET_FREQUENCY_75HZ = 4,
        START_SOLVIRA_PROTOCOL = 5
    }
}
