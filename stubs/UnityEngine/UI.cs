// Stands in for the Unity engine: the UI, event and platform namespaces that the game imports.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public int fontSize = 14;
    }

    /// <summary>
    /// Keeps only its alpha; a cross-fade lands at once.
    /// </summary>
    public class Image : Component
    {
        public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }

    public class Slider : Component
    {
        public float maxValue = 1;
        float _Value;

        /// <summary>Kept between 0 and maxValue.</summary>
        public float value { get => _Value; set => _Value = Mathf.Clamp(value, 0, maxValue); }
    }

    public class ScrollRect : Component
    {
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerDown = 2, PointerUp = 3
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    /// <summary>
    /// Runs its entries when the host presses or releases its object.
    /// </summary>
    public class EventTrigger : Component
    {
        public List<Entry> triggers = new List<Entry>();

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> _Calls;

        public void AddListener(UnityAction<T0> call) => _Calls += call;
        public void Invoke(T0 arg0) => _Calls?.Invoke(arg0);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// The game imports the namespace and calls nothing in it.
    /// </summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
    }
}
