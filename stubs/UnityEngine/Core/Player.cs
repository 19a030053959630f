// Stands in for the Unity engine: the player, which runs the registered scenes in real time (or
// frame by frame for tests) and stands in for the window: each line on standard input is one
// action of the person at the keyboard and mouse.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Feeds the stubs from outside. Run reads standard input into a queue on a background thread,
    /// applies the queued actions before each frame and sleeps to keep about 60 frames a second.
    /// Act turns each line into input state, pointer events, slider or field values, or a printed
    /// report of the screen or of one object.
    /// </summary>
    public static class Player
    {
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        /// <summary>Registers a scene: its build index is the registration order.</summary>
        public static void AddScene(string name, Action build) { World.scenes.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, build)); }

        /// <summary>Builds the scene of that index: the builder creates the objects and sets their fields, then they wake.</summary>
        public static void LoadScene(int index) { World.Build(index); }

        public static bool HasQuit { get { return World.hasQuit; } }

        /// <summary>One frame of the given length, for tests.</summary>
        public static void Frame(float deltaTime = 1f / 60f) { World.Frame(deltaTime); }

        /// <summary>Runs frames in real time, about 60 a second, until the program quits.</summary>
        public static void Run()
        {
            TextReader stdin = new StreamReader(Console.OpenStandardInput());
            new Thread(() =>
            {
                string line;
                while ((line = stdin.ReadLine()) != null) lines.Add(line);
            }) { IsBackground = true }.Start();
            Console.SetIn(new QueuedInput());

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!World.hasQuit)
            {
                while (lines.TryTake(out string line)) Act(line);
                double now = clock.Elapsed.TotalSeconds;
                // The frame length is capped at 0.1 s, below Unity's default Time.maximumDeltaTime
                // of a third of a second, so after a stall the game runs slower here rather than
                // skipping ahead.
                Frame((float)Math.Min(now - last, 0.1));
                last = now;
                int rest = (int)((now + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000);
                if (rest > 0) Thread.Sleep(rest);
            }
        }

        /// <summary>Lines read by a script (a folder typed for a dialog) are taken from the terminal's queue.</summary>
        class QueuedInput : TextReader
        {
            public override string ReadLine() { return lines.Take(); }
        }

        /// <summary>One action of the person: key, hold, release, mouse, press, click, hover, leave, slide, type, screen, inspect, quit.</summary>
        public static void Act(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string verb = words[0], rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string name = rest.Split(' ')[0], value = rest.Length > name.Length ? rest.Substring(name.Length + 1) : string.Empty;
            switch (verb)
            {
                case "": break;
                case "key": Input.Press(Key(rest)); break;
                case "hold": Input.Hold(Key(rest), true); break;
                case "release": Input.Hold(Key(rest), false); break;
                case "press": Input.PressMouse(); break;
                case "mouse":
                    string[] xy = rest.Split(' ');
                    Input.mousePosition = new Vector3(Number(xy[0]), Number(xy[1]), 0);
                    break;
                // Pointer events go straight to the first active object of that name through
                // ExecuteEvents, with no raycast, so a covered object still gets the click, unlike
                // in a Unity player.
                case "click": Pointer(Named(name, g => g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null), ExecuteEvents.pointerClickHandler); break;
                case "hover": Pointer(Named(name, g => true), ExecuteEvents.pointerEnterHandler); break;
                case "leave": Pointer(Named(name, g => true), ExecuteEvents.pointerExitHandler); break;
                case "slide":
                    Slider slider = Named(name, g => g.GetComponent<Slider>() != null)?.GetComponent<Slider>();
                    if (slider != null) slider.value = Number(value);
                    break;
                case "type":
                    InputField field = Named(name, g => g.GetComponent<InputField>() != null)?.GetComponent<InputField>();
                    if (field != null) field.text = value;
                    break;
                case "screen": Screen(); break;
                case "inspect": Inspect(Named(rest, g => true)); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("Unknown action: " + line); break;
            }
        }

        static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static GameObject Named(string name, Func<GameObject, bool> wanted)
        {
            GameObject found = World.gameObjects.FirstOrDefault(g => g.name.Trim() == name && g.activeInHierarchy && wanted(g));
            if (found == null) Console.WriteLine("No active object named " + name);
            return found;
        }

        static void Pointer<T>(GameObject target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
        {
            if (target != null) ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), handler);
        }

        static string Plain(string text) { return Regex.Replace(text ?? string.Empty, "</?(color|b|i|size)(=[^>]*)?>", string.Empty).Replace("\n", " | "); }

        static void Screen()
        {
            foreach (GameObject g in World.gameObjects.Where(g => g.activeInHierarchy).ToList())
            {
                foreach (Component c in g.GetComponents<Component>())
                {
                    if (c is Text t && t.enabled) Console.WriteLine("Text " + g.name + ": " + Plain(t.text));
                    else if (c is Slider s) Console.WriteLine("Slider " + g.name + ": " + s.value.ToString(CultureInfo.InvariantCulture) + " [" + s.minValue + ".." + s.maxValue + "]" + (s.interactable ? "" : " (disabled)"));
                    else if (c is Toggle o) Console.WriteLine("Toggle " + g.name + ": " + (o.isOn ? "on" : "off") + (o.interactable ? "" : " (disabled)"));
                    else if (c is InputField f) Console.WriteLine("InputField " + g.name + ": " + f.text);
                }
            }
        }

        static void Inspect(GameObject g)
        {
            if (g == null) return;
            Transform t = g.transform;
            Console.WriteLine("GameObject " + g.name + " (tag " + g.tag + ")");
            Console.WriteLine("  Transform: position " + t.position + ", localEulerAngles " + t.localEulerAngles + ", localScale " + t.localScale
                + (t is RectTransform r ? ", anchoredPosition " + r.anchoredPosition + ", size " + r.sizeDelta : ""));
            foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                Console.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + Seen(c));
                foreach (var f in SerializedFields.AllFields(c.GetType()).Where(SerializedFields.IsSerialized))
                    Console.WriteLine("    " + f.Name + " = " + Describe(f.GetValue(c)));
            }
        }

        /// <summary>What a person would see or hear of a component that its fields do not show.</summary>
        static string Seen(Component c)
        {
            switch (c)
            {
                case SpriteRenderer s: return (s.enabled ? ": shown" : ": hidden") + ", colour " + s.color;
                case Renderer r: return (r.enabled ? ": shown" : ": hidden") + ((r._material ?? r.sharedMaterial) is Material m ? ", material colour " + m.color : "");
                case Rigidbody body: return ": angular velocity " + body.angularVelocity;
                case AudioSource a: return (a.isPlaying ? ": playing " : ": stopped ") + Describe(a.clip) + (a.loop ? ", looping" : "");
                default: return "";
            }
        }

        static string Describe(object value)
        {
            if (value is Audio.AudioMixerGroup group && group != null) return group.name + " (AudioMixerGroup) of " + Describe(group.audioMixer);
            if (value is Audio.AudioMixer mixer && mixer != null)
                return mixer.name + " (AudioMixer) {" + string.Join(", ", mixer.parameters.Select(p => p.Key + " = " + p.Value.ToString("0.##", CultureInfo.InvariantCulture))) + "}";
            if (value is Object o) return o == null ? "None" : o.name + " (" + o.GetType().Name + ")";
            if (value is System.Collections.IList list && !(value is string)) return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
            return value == null ? "null" : value.ToString();
        }
    }
}
