using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test runs in a fresh world, as Unity's domain reload gives on entering play mode: the
    /// static state of the scripts and of the engine stand-in is set anew, and the working
    /// directory (settings.cfg, gp.lock) and the data folder are a new temporary folder.
    /// </summary>
    public abstract class WorldTest : IDisposable
    {
        protected readonly string Dir;
        readonly string previousDir;

        protected WorldTest()
        {
            Reload(typeof(UnityEngine.Object).Assembly);
            Reload(typeof(GameManager).Assembly);
            previousDir = Environment.CurrentDirectory;
            Dir = Path.Combine(Path.GetTempPath(), "ski-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
        }

        /// <summary>The folder where the scripts keep their settings when no patient manager is installed.</summary>
        protected string DataFolder { get { return Path.Combine(Dir, "config", "..", "LocalLow", "Solvira", "GPData"); } }

        static void Reload(Assembly assembly)
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type type in assembly.GetTypes())
            {
                if (type.ContainsGenericParameters) continue;
                foreach (FieldInfo field in type.GetFields(statics))
                    if (!field.IsLiteral) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            foreach (Type type in assembly.GetTypes())
                if (!type.ContainsGenericParameters) type.TypeInitializer?.Invoke(null, null);
        }

        /// <summary>Builds a scene of the start (0 Menu, 1 Ski) with its own scene builder.</summary>
        protected static void LoadScene(int index)
        {
            Start.Program.RegisterScenes();
            UnityEngine.Player.LoadScene(index);
        }

        /// <summary>Puts the skier's camera there, as if it had skied there, for one frame.</summary>
        protected static void MoveSkierTo(float x, float z)
        {
            InputManager.instance.Cam.transform.position = new UnityEngine.Vector3(x, 1.7f, z);
            UnityEngine.Player.Frame();
        }

        /// <summary>Runs frames of game time.</summary>
        protected static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (float t = 0; t < seconds; t += deltaTime) UnityEngine.Player.Frame(deltaTime);
        }

        /// <summary>Runs frames in real time (for the devices' threads) until the condition holds.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 20f)
        {
            System.DateTime end = System.DateTime.Now.AddSeconds(seconds);
            while (!condition() && System.DateTime.Now < end)
            {
                UnityEngine.Player.Frame();
                System.Threading.Thread.Sleep(15);
            }
            Assert.True(condition(), "Timed out");
        }

        public virtual void Dispose()
        {
            Environment.CurrentDirectory = previousDir;
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
