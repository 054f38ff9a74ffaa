using System;
using UnityEngine;

namespace Common.Behaviours
{
    /// <summary>
    /// Developer mode, switched on once from a hidden button in the scene; activation runs the
    /// callbacks added to it.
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
