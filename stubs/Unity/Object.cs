// Stand-in for the Unity engine (no Unity here): the engine object base - identity, fake null, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Base of every engine object. A destroyed object compares equal to null and converts to false.
    public class Object
    {
        private static int _lastId;
        private readonly int _id = ++_lastId;
        private string _name;
        internal bool _destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public override bool Equals(object other) => (other == null || other is Object) && Same(this, other as Object);

        public override int GetHashCode() => _id;

        public static implicit operator bool(Object exists) => Alive(exists);

        public static bool operator ==(Object x, Object y) => Same(x, y);

        public static bool operator !=(Object x, Object y) => !Same(x, y);

        private static bool Alive(Object o) => !(o is null) && !o._destroyed;

        private static bool Same(Object x, Object y)
        {
            if (x is null || y is null)
                return !Alive(x) && !Alive(y);
            return ReferenceEquals(x, y);
        }

        // Immediate here: OnDisable, then OnDestroy for the whole hierarchy.
        public static void Destroy(Object obj)
        {
            if (!Alive(obj))
                return;
            if (obj is GameObject go)
                go.DestroyTree();
            else if (obj is Component c)
                c.gameObject.RemoveComponent(c);
            else
                obj._destroyed = true;
        }

        /// <summary>
        /// In Unity, Destroy waits until the end of the frame and only DestroyImmediate acts at
        /// once. In this stub both act at once, so code after either call already sees the object
        /// as gone.
        /// </summary>
        public static void DestroyImmediate(Object obj) => Destroy(obj);

        // Same world pose as the original, no parent.
        public static T Instantiate<T>(T original) where T : Object
        {
            Transform source = SourceObject(original).transform;
            return Clone(original, null, source.position, source.rotation, true);
        }

        // Keeps the original's local pose under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, Vector3.zero, Quaternion.identity, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position, rotation, true);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, position, rotation, true);

        // Components on active scene objects (enabled or not), in scene order.
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.Objects)
                if (go.activeInHierarchy)
                    found.AddRange(go._components.OfType<T>());
            return found.ToArray();
        }

        private static GameObject SourceObject(Object original) => original is Component c ? c.gameObject : (GameObject)original;

        // Clones the hierarchy: fresh components whose serialized fields are copied, references into the
        // hierarchy pointing at the clones; then the clone enters the scene and wakes if active.
        private static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation, bool place) where T : Object
        {
            GameObject source = SourceObject(original);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var created = new List<GameObject>();
            GameObject root = CloneTree(source, map, created);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component)
                    Serializer.CopyFields(pair.Key, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            if (parent)
                root.transform.Attach(parent);
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            foreach (GameObject go in created)
            {
                go._inScene = true;
                Engine.Objects.Add(go);
            }
            root.UpdateActivation(true);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var go = new GameObject(source.name, false) { layer = source.layer, _activeSelf = source.activeSelf };
            created.Add(go);
            map[source] = go;
            map[source.transform] = go.ReplaceTransform(source.transform.GetType());
            for (int i = 1; i < source._components.Count; i++)
                map[source._components[i]] = go.AddComponent(source._components[i].GetType());
            foreach (Transform child in source.transform._children)
                CloneTree(child.gameObject, map, created).transform.Attach(go.transform);
            return go;
        }
    }

    // The engine's serialization rules: which fields an object keeps, their defaults, deep copies.
    internal static class Serializer
    {
        private const int MaxDepth = 10;
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        // Public or [SerializeField] instance fields (not readonly, not [NonSerialized]) of a serializable type.
        internal static FieldInfo[] Fields(Type type)
        {
            if (!_fields.TryGetValue(type, out FieldInfo[] result))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null; t = t.BaseType)
                    list.AddRange(t.GetFields(Declared).Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true)));
                _fields[type] = result = list.ToArray();
            }
            return result;
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        private static bool IsSerializable(Type t, bool collectionAllowed)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (collectionAllowed && ((t.IsArray && t.GetArrayRank() == 1) || IsList(t)))
                return IsSerializable(ElementType(t), false);
            return IsSerializableClass(t);
        }

        // A [Serializable] class of the project (not a library type such as a collection or a delegate).
        private static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);

        // As the engine's serializer: a null string, array, list or [Serializable] class field gets a value.
        internal static void FillDefaults(object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                if (t.IsValueType || typeof(Object).IsAssignableFrom(t))
                    continue;
                object value = f.GetValue(target);
                if (value == null && depth < MaxDepth)
                {
                    value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);
                    f.SetValue(target, value);
                }
                if (value != null && depth < MaxDepth && IsSerializableClass(value.GetType()))
                    FillDefaults(value, depth + 1);
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(target, Copy(f.GetValue(source), map, depth));
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object clone) ? clone : o;
                case string _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map, depth), i);
                    return newArray;
                case IList list when IsList(value.GetType()):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        newList.Add(Copy(item, map, depth));
                    return newList;
            }
            if (value.GetType().IsValueType || depth >= MaxDepth)
                return value;
            object result = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}
