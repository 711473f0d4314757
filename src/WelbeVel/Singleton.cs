using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Base for components of which the scene holds one. The first instance stays the Instance;
    /// later ones do not replace it.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Found in the scene when asked for before its Awake ran.
                if (_instance == null)
                    _instance = FindObjectOfType<T>();

                return _instance;
            }
        }

        public Singleton()
        {

        }

        protected virtual void Awake()
        {
            if (_instance == null)
                _instance = this as T;

            Ini();
        }

        /// <summary>
        /// Called from Awake; override to set the instance up.
        /// </summary>
        protected virtual void Ini()
        {

        }

        protected virtual void OnDestroy()
        {
            if (_instance == (this as T))
                _instance = null;
        }
    }
}
