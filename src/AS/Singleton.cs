using System;
using UnityEngine;

namespace AS
{
    /// <summary>
    /// One shared instance of a plain class, made on first use through its (private) constructor.
    /// </summary>
    public class Singleton<T> where T : class
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = (T)Activator.CreateInstance(typeof(T), true);
                return instance;
            }
        }
    }

    /// <summary>
    /// The scene's component of type T; when the scene has none, a new object with it is made and
    /// kept across scene loads.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        instance = go.AddComponent<T>();
                        DontDestroyOnLoad(go);
                    }
                }
                return instance;
            }
        }
    }
}
