using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Base of the scene's managers: each registers itself in Awake, and Get finds it by type.
    /// </summary>
    public abstract class Manager : MonoBehaviour
    {
        private static readonly Dictionary<Type, Manager> _Managers = new Dictionary<Type, Manager>();

        protected virtual void Awake()
        {
            _Managers[GetType()] = this;
        }

        public static T Get<T>() where T : Manager
        {
            return _Managers.TryGetValue(typeof(T), out Manager manager) ? (T)manager : null;
        }
    }
}
