// Stand-in for the Unity engine (no Unity here): game objects - components, activation, lookups, destruction.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;    // templates loaded by Resources are not: they never wake nor are found
        internal bool _destroying;

        // A new object is in the scene, active, at the origin.
        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _components.Add(new Transform { _gameObject = this });
            if (inScene)
            {
                _inScene = true;
                Engine.Objects.Add(this);
            }
        }

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t._parent)
                    if (!t._gameObject._activeSelf)
                        return false;
                return true;
            }
        }

        // Runs OnEnable/OnDisable (and a first Awake) through the hierarchy at once.
        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                UpdateActivation(true);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // On an active scene object the new component gets Awake and OnEnable at once.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return ReplaceTransform(componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            Serializer.FillDefaults(c, 0);
            _components.Add(c);
            c.UpdateState();
            return c;
        }

        // Subclasses and interfaces match.
        public T GetComponent<T>()
        {
            foreach (Component c in _components)
                if (c is T match)
                    return match;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        // Self first, then the children depth-first.
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        // Without includeInactive, only active objects (self included).
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectComponents(found, includeInactive);
            return found.ToArray();
        }

        // Self, then the ancestors; active objects only.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t._parent)
            {
                T match = t._gameObject.activeInHierarchy ? t._gameObject.GetComponent<T>() : default(T);
                if (match != null)
                    return match;
            }
            return default(T);
        }

        // The first active scene object of that name, in creation order.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.Objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        private void CollectComponents<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in _components)
                if (c is T match)
                    found.Add(match);
            foreach (Transform child in transform._children)
                child._gameObject.CollectComponents(found, includeInactive);
        }

        // Depth-first, parents before children, components in order: Awake then OnEnable (or OnDisable).
        // Deactivation ends the coroutines of the object's behaviours.
        internal void UpdateActivation(bool recurse)
        {
            if (!_inScene || _destroying)
                return;
            foreach (Component c in _components.ToArray())
                c.UpdateState();
            if (!activeInHierarchy)
                Engine.StopCoroutines(this, null);
            foreach (Transform child in recurse ? transform._children.ToArray() : new Transform[0])
                child._gameObject.UpdateActivation(true);
        }

        // OnDisable for the live components of the hierarchy, then OnDestroy for the awoken ones;
        // then detached, out of the scene, destroyed, its coroutines and invokes gone.
        internal void DestroyTree()
        {
            if (_destroying)
                return;
            var all = new List<GameObject>();
            CollectForDestroy(all);
            foreach (GameObject go in all)
                foreach (Component c in go._components.ToArray())
                    c.SendDisable();
            foreach (GameObject go in all)
                foreach (Component c in go._components.ToArray())
                    c.SendDestroy();
            transform.Attach(null);
            foreach (GameObject go in all)
            {
                go._destroyed = true;
                Engine.Objects.Remove(go);
                foreach (Component c in go._components)
                {
                    c._destroyed = true;
                    Engine.StopAll(c);
                }
            }
        }

        private void CollectForDestroy(List<GameObject> all)
        {
            _destroying = true;
            all.Add(this);
            foreach (Transform child in transform._children)
                child._gameObject.CollectForDestroy(all);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            c.SendDisable();
            c.SendDestroy();
            _components.Remove(c);
            c._destroyed = true;
            Engine.StopAll(c);
        }

        // A Transform subclass (RectTransform) takes the place of the transform, pose and family kept.
        internal Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (old.GetType() == type)
                return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t._gameObject = this;
            t.TakeOver(old);
            _components[0] = t;
            old._destroyed = true;
            return t;
        }
    }
}
