// Stands in for the Unity engine: Time (game time advanced by the player, frame by frame).
namespace UnityEngine
{
    public static class Time
    {
        static float _deltaTime;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _deltaTime; } }

        internal static void BeginFrame(float delta)
        {
            _deltaTime = delta;
            time += delta;
            realtimeSinceStartup += delta;
            smoothDeltaTime = smoothDeltaTime <= 0f ? delta : Mathf.Lerp(smoothDeltaTime, delta, 0.2f);
        }
    }
}
