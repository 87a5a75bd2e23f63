// Stand-in for the Unity engine (no Unity here): transforms - local pose composed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 _localPosition;
        [SerializeField] private Quaternion _localRotation = Quaternion.identity;
        [SerializeField] private Vector3 _localScale = Vector3.one;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }

        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }

        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        /// <summary>
        /// Read-only in this stub, unlike Unity, where eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles { get => rotation.eulerAngles; }

        // The product of the scales (no skew).
        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        /// <summary>
        /// Read-only in this stub, unlike Unity, where setting forward rotates the transform.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;

        // Setting it keeps the world pose.
        public Transform parent { get => _parent; set => SetParent(value, true); }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        // With worldPositionStays the world pose is kept, otherwise the local one; (de)activation follows.
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (!parent)
                parent = null;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(worldScale.x / ps.x, worldScale.y / ps.y, worldScale.z / ps.z);
            }
            _gameObject.UpdateActivation(true);
        }

        // A direct child by name, or a path of direct children ("a/b"); inactive ones too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t._children.Find(c => c.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }

        // Turns forward toward the point, world up kept up.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
                rotation = Quaternion.LookRotation(direction);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent is null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent is null ? point : _parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(p.x / _localScale.x, p.y / _localScale.y, p.z / _localScale.z);
        }

        // Changes the family only: no pose change, no activation.
        internal void Attach(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }

        internal void TakeOver(Transform old)
        {
            _localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            _parent = old._parent;
            if (!(_parent is null))
                _parent._children[_parent._children.IndexOf(old)] = this;
            foreach (Transform child in old._children)
            {
                child._parent = this;
                _children.Add(child);
            }
        }
    }

    // A UI transform; the anchored position is the local x, y.
    public class RectTransform : Transform
    {
        /// <summary>
        /// Write-only in this stub, unlike Unity, where anchoredPosition can also be read.
        /// </summary>
        public Vector2 anchoredPosition { set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }
}
