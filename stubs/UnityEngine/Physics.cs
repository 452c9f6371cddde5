// Stand-in for Unity's 2D physics queries and its audio: colliders scaled by their transform,
// OverlapCircleAll over the enabled ones, AudioSource playback timed by the clip's length, and
// an AudioMixer that keeps its exposed floats.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Collider shapes are placed from their transform's position and lossy scale, and
    /// OverlapCircleAll walks UnityStandIn's active components.
    /// </summary>
    public enum SimulationMode2D { FixedUpdate, Update, Script }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// <summary>
        /// Rotation is ignored here for offsets, boxes and polygon points, while Unity turns the
        /// shape with its transform.
        /// </summary>
        internal Vector2 Center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 p = transform.position;
                return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            }
        }

        internal Vector2 Scale { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal abstract bool Overlaps(Vector2 point, float radius);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Overlaps(Vector2 point, float r)
        {
            return Vector2.Distance(point, Center) <= radius * Math.Max(Scale.x, Scale.y) + r;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Overlaps(Vector2 point, float r)
        {
            Vector2 c = Center;
            float hx = size.x * Scale.x / 2;
            float hy = size.y * Scale.y / 2;
            Vector2 closest = new Vector2(Mathf.Clamp(point.x, c.x - hx, c.x + hx), Mathf.Clamp(point.y, c.y - hy, c.y + hy));
            return Vector2.Distance(point, closest) <= r;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new List<Vector2[]>();

        public int pathCount
        {
            get { return paths.Count; }
            set
            {
                while (paths.Count < value) paths.Add(new Vector2[0]);
                if (paths.Count > value) paths.RemoveRange(value, paths.Count - value);
            }
        }

        public void SetPath(int index, Vector2[] points) { paths[index] = points; }

        internal override bool Overlaps(Vector2 point, float r)
        {
            Vector2 c = Center;
            Vector3 s = transform.lossyScale;
            foreach (Vector2[] local in paths)
            {
                if (local.Length == 0) continue;
                Vector2[] p = Array.ConvertAll(local, v => new Vector2(c.x + v.x * s.x, c.y + v.y * s.y));
                bool inside = false;
                for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                {
                    if ((p[i].y > point.y) != (p[j].y > point.y) && point.x < (p[j].x - p[i].x) * (point.y - p[i].y) / (p[j].y - p[i].y) + p[i].x) inside = !inside;
                    Vector2 e = p[i] - p[j];
                    float t = e.sqrMagnitude == 0 ? 0 : Mathf.Clamp01(((point.x - p[j].x) * e.x + (point.y - p[j].y) * e.y) / e.sqrMagnitude);
                    if (Vector2.Distance(point, p[j] + e * t) <= r) return true;
                }
                if (inside) return true;
            }
            return false;
        }
    }

    public static class Physics2D
    {
        public static SimulationMode2D simulationMode { get; set; } = SimulationMode2D.FixedUpdate;

        /// <summary>Colliders have no bodies here, so a step leaves them where the scripts put them.</summary>
        public static bool Simulate(float step) { return true; }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Component c in UnityStandIn.ActiveComponents())
            {
                if (c is Collider2D col && col.enabled && (layerMask & (1 << col.gameObject.layer)) != 0 && col.Overlaps(point, radius)) hits.Add(col);
            }
            return hits.ToArray();
        }
    }

    /// <summary>A silent clip: only its length matters.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays in real time, as Unity's audio does: isPlaying holds for the clip's length
    /// unless it loops.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] float startedAt = -1;
        [NonSerialized] float oneShotUntil = -1;

        public bool isPlaying
        {
            get { return (startedAt >= 0 && clip != null && (loop || Time.unscaledTime - startedAt < clip.length)) || Time.unscaledTime < oneShotUntil; }
        }

        public float time { get { return startedAt >= 0 && clip != null && isPlaying ? (Time.unscaledTime - startedAt) % clip.length : 0; } }

        /// <summary>
        /// This plays even when the source or its object is disabled, where Unity warns and plays
        /// nothing, and volume is ignored.
        /// </summary>
        public void Play() { startedAt = Time.unscaledTime; }

        /// <summary>
        /// Leaves a running PlayOneShot sounding, while Unity's Stop also stops one-shots.
        /// </summary>
        public void Stop() { startedAt = -1; }

        public void PlayOneShot(AudioClip oneShot) { oneShotUntil = Math.Max(oneShotUntil, Time.unscaledTime + oneShot.length); }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : ScriptableObject
    {
        readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and gives true, where Unity returns false for a parameter the mixer
        /// does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
    }
}
