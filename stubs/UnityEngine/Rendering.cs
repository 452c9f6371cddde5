// Stand-in for Unity's rendering side: an orthographic Camera, sprites and their renderers,
// materials, sorting layers (from the project's settings), Animator and ParticleSystem. Nothing
// is drawn; sizes, bounds, orders and states are kept for the scripts to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Camera projections, sprite bounds and animator time are derived from transforms and Time,
    /// and sorting layers are read once and cached.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (Component c in UnityStandIn.ActiveComponents())
                {
                    if (c is Camera cam && cam.enabled && cam.tag == "MainCamera") return cam;
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// The projection is always orthographic and camera rotation is ignored, unlike Unity's
        /// Camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize * 2;
            float w = h * aspect;
            return new Vector3(((position.x - p.x) / w + 0.5f) * Screen.width, ((position.y - p.y) / h + 0.5f) * Screen.height, position.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize * 2;
            float w = h * aspect;
            return new Vector3(p.x + (position.x / Screen.width - 0.5f) * w, p.y + (position.y / Screen.height - 0.5f) * h, p.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    /// <summary>A blank sprite: a size in world units and one rectangular physics shape.</summary>
    public class Sprite : Object
    {
        Rect rect;
        float pixelsPerUnit;

        /// <summary>
        /// The texture and pivot are ignored, so bounds stay centred on the transform whatever the
        /// pivot, unlike in Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = "Sprite" };
        }

        public Vector2 size { get { return new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit); } }

        public int GetPhysicsShapeCount() { return 1; }

        public int GetPhysicsShape(int shapeIdx, List<Vector2> physicsShape)
        {
            Vector2 e = size / 2;
            physicsShape.Clear();
            physicsShape.AddRange(new[] { new Vector2(-e.x, -e.y), new Vector2(e.x, -e.y), new Vector2(e.x, e.y), new Vector2(-e.x, e.y) });
            return 4;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// This always returns a shader, while Unity returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { name = shader.name; }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Font : Object { }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum HorizontalWrapMode { Wrap, Overflow }

    public enum VerticalWrapMode { Truncate, Overflow }

    /// <summary>The project's sorting layers, in draw order, from ProjectSettings/TagManager.json.</summary>
    public struct SortingLayer
    {
        sealed class Settings
        {
            public List<Entry> m_SortingLayers { get; set; }
        }

        sealed class Entry
        {
            public string name { get; set; }
            public int uniqueID { get; set; }
        }

        static SortingLayer[] all;

        public int id { get; private set; }
        public string name { get; private set; }

        public static SortingLayer[] layers
        {
            get
            {
                if (all == null)
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json");
                    all = JsonSerializer.Deserialize<Settings>(File.ReadAllText(file)).m_SortingLayers.Select(e => new SortingLayer { id = e.uniqueID, name = e.name }).ToArray();
                }
                return all;
            }
        }

        public static bool IsValid(int id) { return layers.Any(l => l.id == id); }

        public static int NameToID(string name) { return layers.FirstOrDefault(l => l.name == name).id; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;

        /// <summary>Whether the main camera saw it at the last visibility pass.</summary>
        public bool isVisible { get { return this is SpriteRenderer sr && UnityStandIn.visibility.TryGetValue(sr, out bool seen) && seen; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 size = sprite == null ? Vector2.zero : sprite.size;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public float normalizedTime { get; internal set; }

        public bool IsName(string name) { return state == name; }
    }

    /// <summary>Parameters and one playing state per object; a state lasts one second and its
    /// normalized time runs on with scaled time while the animator is enabled.</summary>
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "Default";
        float normalized;
        float lastTime;
        float speedValue = 1;

        void Catch()
        {
            if (enabled) normalized += (Time.time - lastTime) * speedValue;
            lastTime = Time.time;
        }

        public float speed { get { return speedValue; } set { Catch(); speedValue = value; } }

        public new bool enabled { get { return base.enabled; } set { Catch(); base.enabled = value; } }

        /// <summary>
        /// Parameters are only stored: no transitions read them and a trigger is never reset,
        /// unlike in Unity's state machine.
        /// </summary>
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            normalized = normalizedTime;
            lastTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Catch();
            return new AnimatorStateInfo { state = state, normalizedTime = normalized };
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// The system stays playing until Stop, while a non-looping Unity system stops after its
        /// duration, and nothing is emitted.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }
}
