using UnityEngine;

namespace Start
{
    /// <summary>
    /// Registers the two scenes, builds the first and runs the player until the program quits.
    /// The scripts read the program's own command line (--gpv3, --autostart N).
    /// </summary>
    public static class Program
    {
        public static void RegisterScenes()
        {
            Player.AddScene("Menu", MenuScene.Build);
            Player.AddScene("Ski", SkiScene.Build);
        }

        public static void Main(string[] args)
        {
            RegisterScenes();
            Player.LoadScene(0);
            Player.Run();
        }
    }
}
