// Stands in for the Unity engine: UnityEngine.Assertions (the scripts import the namespace only).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition)
                throw new System.Exception("Assertion failed. Value was False");
        }
    }
}
