using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// One instance, made on first use. X.Instance and Singleton&lt;X&gt;.Instance are the same object.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new T();
                return instance;
            }
        }
    }

    /// <summary>
    /// The scene's object of this type. It is kept from Awake on, so it is found while inactive too.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<T>();
                return instance;
            }
        }

        protected void Awake()
        {
            instance = this as T;
        }
    }
}
