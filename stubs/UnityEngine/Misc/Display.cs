// Stands in for the Unity engine: Display, the monitors the program can show cameras on (here one, the main one).
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays = { new Display(true) };

        private Display(bool active)
        {
            this.active = active;
        }

        public bool active { get; private set; }
        public int systemWidth { get { return 1920; } }
        public int systemHeight { get { return 1080; } }

        public void Activate(int width, int height, int refreshRate)
        {
            active = true;
        }
    }
}
