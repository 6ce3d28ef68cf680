using System;
using UnityEngine;

namespace WellaVio
{
    /// <summary>
    /// Marks a manager that GameEnter adds to the MonoSingletonRoot object at startup.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StartManagerAttribute : Attribute
    {
    }

    /// <summary>
    /// One live instance per type, made on the MonoSingletonRoot object on first use. A second copy drops itself
    /// in Awake.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T m_Instance;

        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    GameObject root = GameObject.Find("MonoSingletonRoot");
                    if (root == null)
                        root = new GameObject("MonoSingletonRoot");
                    root.AddComponent<T>();
                }
                return m_Instance;
            }
        }

        protected virtual void Awake()
        {
            if (m_Instance != null && m_Instance != this)
            {
                Destroy(this);
                return;
            }
            m_Instance = (T)this;
            Init();
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(m_Instance, this))
                Destroy();
        }

        protected virtual void Init()
        {
        }

        protected virtual void Destroy()
        {
        }
    }
}
