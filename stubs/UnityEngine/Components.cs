// Stand-in for the Unity engine: the built-in components, assets and static services the scripts
// call, each keeping the plain state its callers read back.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        internal virtual void GetBounds(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The box's eight corners through its transform, as an axis-aligned box.
        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;

        internal override string Describe()
        {
            return enabled ? "Renderer " + Engine.Format(material) : "Renderer off";
        }
    }

    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;

        internal override string Describe()
        {
            return "Light " + color;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play()
        {
            // isPlaying stays true from here on, while in Unity it turns false again when the clip
            // finishes.
            isPlaying = true;
        }

        internal override string Describe()
        {
            return "AudioSource " + Engine.Format(clip) + (isPlaying ? " playing" : "");
        }
    }

    public class Camera : Behaviour
    {
        // The screen stand-in is 4:3.
        public float aspect = 4f / 3f;

        public static Camera main => Engine.MainCamera();
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        public void SetBool(string name, bool value)
        {
            m_values[name] = value.ToString();
        }

        public void SetTrigger(string name)
        {
            m_values[name] = "trigger";
        }

        internal override string Describe()
        {
            List<string> values = new List<string>();
            foreach (var pair in m_values)
            {
                values.Add(pair.Key + "=" + pair.Value);
            }
            return "Animator " + string.Join(" ", values);
        }
    }

    public class ParticleSystem : Component
    {
        internal Vector3 m_shapeScale = Vector3.one;
        internal float m_rateOverTime = 10f;
        internal bool m_playing;

        public ShapeModule shape => new ShapeModule { m_system = this };
        public EmissionModule emission => new EmissionModule { m_system = this };

        public void Play()
        {
            m_playing = true;
        }

        internal override string Describe()
        {
            return string.Format(CultureInfo.InvariantCulture, "ParticleSystem scale {0} rate {1}{2}", m_shapeScale, m_rateOverTime, m_playing ? " playing" : "");
        }

        public struct ShapeModule
        {
            internal ParticleSystem m_system;

            public Vector3 scale
            {
                get { return m_system.m_shapeScale; }
                set { m_system.m_shapeScale = value; }
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem m_system;

            public float rateOverTime
            {
                get { return m_system.m_rateOverTime; }
                set { m_system.m_rateOverTime = value; }
            }
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys;
        }

        // Linear between the keys, clamped outside them.
        public float Evaluate(float time)
        {
            // Unity's curve instead follows the keys' tangents, which Keyframe(time, value) sets
            // to zero, so between two keys it eases in and out rather than running straight.
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            for (int i = 1; i < m_keys.Length; i++)
            {
                if (time <= m_keys[i].time)
                {
                    float t = (time - m_keys[i - 1].time) / (m_keys[i].time - m_keys[i - 1].time);
                    return m_keys[i - 1].value + t * (m_keys[i].value - m_keys[i - 1].value);
                }
            }
            return m_keys[m_keys.Length - 1].value;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;

        internal override string Describe()
        {
            return "CanvasGroup alpha " + Engine.Format(alpha);
        }
    }

    public class Canvas : Behaviour
    {
        internal override string Describe()
        {
            return enabled ? "Canvas on" : "Canvas off";
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 0.02 seconds here, while Unity measures each frame's real
        /// duration.
        /// </summary>
        public const float deltaTime = 0.02f;
    }

    public static class Input
    {
        public static float GetAxis(string axisName)
        {
            return Engine.s_axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return Engine.s_buttons.Contains(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return Engine.s_buttons.Contains(buttonName) && !Engine.s_previousButtons.Contains(buttonName);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Out.WriteLine("[" + Engine.frameCount + "] " + message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Out.WriteLine("Application.Quit");
            Engine.s_quit = true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return Engine.Raycast(origin, direction.normalized, maxDistance);
        }
    }
}
