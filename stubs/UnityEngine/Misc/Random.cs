// Stands in for the Unity engine: Random, the engine's random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // A random number from 0 to 1.
        public static float value { get { return (float)generator.NextDouble(); } }
    }
}
