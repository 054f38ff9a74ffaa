using System;
using UnityEngine;

namespace Common.Behaviours
{
    /// <summary>
    /// Developer mode, switched on from a hidden button in the scene. Activation happens once and
    /// runs every callback added before or after it.
    /// </summary>
    public class DeveloperModeBehaviour : MonoBehaviour
    {
        public static DeveloperModeBehaviour get { get; private set; }

        private Action _OnActivated;
        private bool _Activated;

        void Awake()
        {
            get = this;
        }

        public void AddOnActivatedCallback(Action callback)
        {
            _OnActivated += callback;
            if (_Activated)
            {
                callback();
            }
        }

        /// <summary>
        /// The hidden button.
        /// </summary>
        public void DeveloperButton()
        {
            if (!_Activated)
            {
                _Activated = true;
                _OnActivated?.Invoke();
            }
        }
    }
}
