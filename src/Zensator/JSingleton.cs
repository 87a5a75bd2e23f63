using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// The scene's one instance of T, found on first use and again after it is destroyed.
    /// </summary>
    public class JSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (null == _instance)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }
}
