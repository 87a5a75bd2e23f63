using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public enum eAssetType
    {
        UnityResources,
    }

    public static class JAssetManager
    {
        public static eAssetType DefaultAssetType { get; set; }

        /// <summary>
        /// Loads the prefab at path and instantiates it. The task is already complete when it is
        /// returned; a missing resource faults it with the path.
        /// </summary>
        public static Task<GameObject> InstantiateAsync(string path, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (null == prefab)
                return Task.FromException<GameObject>(new FileNotFoundException("Resource not found: " + path));

            return Task.FromResult(GameObject.Instantiate(prefab, position, rotation, parent));
        }
    }
}
