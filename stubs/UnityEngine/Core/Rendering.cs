// Stands in for the Unity engine: cameras, renderers, materials, shaders and sprites (nothing is
// drawn).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scripts can only read state back from these stubs. Shader.Find returns only shaders made
    /// with this stub's public constructor, which Unity's Shader lacks, and PropertyToID hands out
    /// ids from 1 in the order names are first asked for.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> declared = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>Declares a shader, so that Shader.Find finds it.</summary>
        public Shader(string name)
        {
            this.name = name;
            declared[name] = this;
        }

        public static Shader Find(string name) { return declared.TryGetValue(name, out Shader s) ? s : null; }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            color = source.color;
            foreach (var pair in source.floats) floats[pair.Key] = pair.Value;
        }

        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out float v) ? v : 0f; }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        internal Material _material;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>As in Unity, the first access gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (_material == null) _material = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                return _material;
            }
            set { _material = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }
}
