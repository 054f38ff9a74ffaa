// Stands in for the Unity engine: time, input, settings, resources, physics and the components
// whose state the game reads back. Sound, animation and rendering do nothing else.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The last frame's time, scaled by timeScale.</summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode
    {
        Escape = 27, A = 97, D = 100, R = 114, RightArrow = 275, LeftArrow = 276, Mouse0 = 323
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _Held = new HashSet<KeyCode>(), _Down = new HashSet<KeyCode>(), _Up = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; internal set; }
        public static bool GetKey(KeyCode key) => _Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    /// <summary>
    /// Saved settings. Kept in memory, and in the host's file where it names one: Save writes it.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints are kept, whereas Unity's PlayerPrefs also store floats and strings.
        /// </summary>
        static readonly Dictionary<string, int> _Values = new Dictionary<string, int>();
        static string _File;

        internal static void Open(string file)
        {
            _Values.Clear();
            _File = file;
            if (file != null && File.Exists(file))
            {
                foreach (string[] pair in File.ReadAllLines(file).Select(line => line.Split('\t')))
                {
                    _Values[pair[0]] = int.Parse(pair[1]);
                }
            }
        }

        public static bool HasKey(string key) => _Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => _Values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => _Values[key] = value;

        public static void Save()
        {
            if (_File != null)
            {
                File.WriteAllLines(_File, _Values.Select(pair => pair.Key + "\t" + pair.Value));
            }
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> _Assets = new Dictionary<string, Object>();

        public static Object Load(string path) => _Assets.TryGetValue(path, out Object asset) ? asset : null;
    }

    public enum NetworkReachability
    {
        NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>The host sets it; the game only reads it.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>No browser here: the URL is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    /// <summary>
    /// The engine's log, on standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal, Ignore, Collide
    }

    /// <summary>
    /// queryTriggerInteraction is ignored as well, so Ignore still returns triggers, which Unity
    /// would leave out.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// Every active collider, triggers included, that the sphere touches; layers are not kept.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Host.Colliders().Where(collider => collider.Overlaps(position, radius)).ToArray();
    }

    /// <summary>
    /// A sphere of the given radius around its object.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;

        internal bool Overlaps(Vector3 center, float otherRadius) => Vector3.Distance(transform.position, center) <= radius + otherRadius;
    }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float volume = 1;
        public bool mute;
        /// <summary>The clip last played once, for the host to read.</summary>
        public AudioClip lastOneShot;

        /// <summary>
        /// No sound plays: the clip is only recorded, and volume and mute change nothing heard,
        /// unlike Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Animator : Component
    {
        /// <summary>The state or trigger last asked for, for the host to read.</summary>
        public string lastRequest;

        /// <summary>
        /// Nothing animates: Play and SetTrigger only record the name, whereas Unity drives the
        /// controller's states.
        /// </summary>
        public void Play(string stateName) => lastRequest = stateName;
        public void SetTrigger(string name) => lastRequest = name;
    }

    public class Canvas : Component
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public sealed class CanvasRenderer
    {
        float _Alpha = 1;

        public void SetAlpha(float alpha) => _Alpha = alpha;
        public float GetAlpha() => _Alpha;
    }

    public class ParticleSystem : Component
    {
        public float shapeRadius = 1;

        public ShapeModule shape => new ShapeModule { _System = this };

        public struct ShapeModule
        {
            internal ParticleSystem _System;

            public float radius { get => _System.shapeRadius; set => _System.shapeRadius = value; }
        }
    }

    public class PhysicMaterial : Object
    {
    }

    public static class Gizmos
    {
        /// <summary>
        /// Empty body: draws nothing, whereas Unity draws the sphere in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The bounds are dropped; Unity's RangeAttribute keeps them as min and max.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
