// Stands in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object equals null and is false.
    /// </summary>
    public class Object
    {
        internal bool _Destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => (object)o != null && !o._Destroyed;
        public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Clones the whole hierarchy with its components' serialized fields; references that
        /// point inside the original point at the clone's parts. The clone gets Awake and OnEnable
        /// at once when a scene is running.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, position, rotation);

        /// <summary>
        /// Destroys a game object at the end of the frame, then sends OnDestroy. The game destroys
        /// no single component, so only game objects are taken.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                Host._Doomed.Add(go);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal bool _InScene;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = Attach(Array.IndexOf(components, typeof(RectTransform)) < 0 ? new Transform() : new RectTransform());
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    Attach((Component)Activator.CreateInstance(type, true));
                }
            }
            Host.Enter(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Sends OnEnable or OnDisable to the behaviours whose active state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            if (_InScene && was != activeInHierarchy)
            {
                Host.Activate(this, value);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type, true));
            if (_InScene && activeInHierarchy)
            {
                Host.Wake(component);
            }
            return component;
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            _Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// The components of type T on this object and its children, active objects only.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (go.activeInHierarchy)
            {
                foreach (Component component in go._Components)
                {
                    if (component is T match)
                    {
                        found.Add(match);
                    }
                }
                foreach (Transform child in go.transform._Children)
                {
                    Collect(child.gameObject, found);
                }
            }
        }

        /// <summary>
        /// Active objects of the running scene only: prefabs are never found.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host._Scene.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => Host._Scene.Find(go => go.tag == tag && go.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>
    /// Position and rotation, composed through the parent chain (scale is kept but not composed).
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> _Children = new List<Transform>();
        Transform _Parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the local position and rotation.
        /// </summary>
        public Transform parent
        {
            get => _Parent;
            set
            {
                _Parent?._Children.Remove(this);
                _Parent = value;
                _Parent?._Children.Add(this);
            }
        }

        public Vector3 position
        {
            get => _Parent == null ? localPosition : _Parent.position + _Parent.rotation * localPosition;
            set => localPosition = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * (value - _Parent.position);
        }

        public Quaternion rotation
        {
            get => _Parent == null ? localRotation : _Parent.rotation * localRotation;
            set => localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Transform root => _Parent == null ? this : _Parent.root;
        public int childCount => _Children.Count;
        public Transform GetChild(int index) => _Children[index];
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, anchoredPosition;
    }

    /// <summary>
    /// A script. Its messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
    /// OnTriggerEnter) are found by name, public or not.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool _Awoken, _Started;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.Run(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Host.Run(this, (IEnumerator)Host.Method(GetType(), methodName).Invoke(this, null), methodName);
        public void StopCoroutine(IEnumerator routine) => Host.Stop(this, routine, null);
        public void StopCoroutine(string methodName) => Host.Stop(this, null, methodName);
    }

    /// <summary>
    /// A running coroutine; yielding it waits until it ends.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour _Owner;
        internal IEnumerator _Routine;
        internal string _Name;
        internal object _Wait;
        internal int _Frame;
        internal float _Until;
        internal bool _Done;
    }

    /// <summary>
    /// Waits in scaled time: nothing advances while Time.timeScale is 0.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float _Seconds;

        public WaitForSeconds(float seconds)
        {
            _Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
