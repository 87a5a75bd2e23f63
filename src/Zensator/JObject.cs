using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Base of the project's components. The engine calls the lifecycle methods by name, so
    /// subclasses override them and call base.
    /// </summary>
    public class JObject : MonoBehaviour
    {
        public virtual void Awake()
        {
        }

        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public Vector3 Position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 LocalPosition => transform.localPosition;
        public Vector3 LocalForwardDirection => transform.localRotation * Vector3.forward;
    }
}
