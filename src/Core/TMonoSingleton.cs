using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// Finds the scene's T, or creates one on a new object, and initializes it once. Destroy runs when it is torn down.
    /// </summary>
    public class TMonoSingleton<T> : MonoBehaviour where T : TMonoSingleton<T>
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();
                    if (s_instance == null)
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    s_instance.Initialize();
                }
                return s_instance;
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Destroy()
        {
        }

        protected virtual void OnDestroy()
        {
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
                Destroy();
            }
        }
    }
}
