// Stand-in for the Unity engine (no Unity here): Resources.Load over text prefabs, text controllers and blank assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    // Paths are relative to Engine.ResourcesRoot, without extension. Loaded assets are cached.
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // GameObject: `<path>.prefab`, a template outside the scene (null when missing); a component type:
        // that component on the prefab's root; RuntimeAnimatorController: `<path>.controller` (null when
        // missing); any other type: a blank asset named after the path's last segment.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Load(path, typeof(GameObject));
                return prefab ? prefab.GetComponent(type) : null;
            }
            string file = Path.Combine(Engine.ResourcesRoot, path);
            string key = type.FullName + "|" + file;
            if (_cache.TryGetValue(key, out Object asset))
                return asset;
            if (type == typeof(GameObject))
                asset = File.Exists(file + ".prefab") ? PrefabReader.Read(file + ".prefab") : null;
            else if (typeof(RuntimeAnimatorController).IsAssignableFrom(type))
                asset = File.Exists(file + ".controller") ? RuntimeAnimatorController.Parse(Path.GetFileName(path), File.ReadAllText(file + ".controller")) : null;
            else
            {
                // Unity's Resources.Load returns null when no asset exists at the path. Here any
                // type other than a GameObject, a component or an animator controller gets a new
                // blank object, whether or not a file exists, so a missing material, sprite or
                // clip still loads.
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = Path.GetFileName(path);
            }
            if (!(asset is null))
                _cache[key] = asset;
            return asset;
        }
    }

    // The text prefab format, one GameObject a line, two spaces of indent per level:
    //   Name [@x,y,z] [yaw=deg] [inactive] [layer=Name] [| Component field=value ... [; Component ...]]
    // A value with spaces is written in double quotes; `#` starts a comment line. Objects and components are
    // built first, the fields set once the whole prefab stands (so references resolve). Any error: file:line.
    internal static class PrefabReader
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static GameObject Read(string file)
        {
            string[] lines = File.ReadAllLines(file);
            var ancestors = new List<GameObject>();
            var fields = new List<(Component Target, string Field, string Value, int Line)>();
            int line = 0;
            try
            {
                for (line = 1; line <= lines.Length; line++)
                {
                    string text = lines[line - 1].Trim();
                    if (text.Length == 0 || text[0] == '#')
                        continue;
                    int indent = lines[line - 1].Length - lines[line - 1].TrimStart(' ').Length;
                    int depth = indent / 2;
                    if (indent % 2 != 0 || depth > ancestors.Count || (depth == 0) != (ancestors.Count == 0))
                        throw new InvalidDataException("bad indent (the first line is the only root, two spaces a level)");
                    GameObject go = ReadObject(text, line, fields);
                    if (depth > 0)
                        go.transform.Attach(ancestors[depth - 1].transform);
                    ancestors.RemoveRange(depth, ancestors.Count - depth);
                    ancestors.Add(go);
                }
                foreach ((Component target, string field, string value, int at) in fields)
                {
                    line = at;
                    Assign(target, field, value, ancestors[0]);
                }
            }
            catch (Exception e)
            {
                throw new InvalidDataException(file + ":" + line + ": " + (e is TargetInvocationException ? e.InnerException : e).Message, e);
            }
            return ancestors.Count > 0 ? ancestors[0] : throw new InvalidDataException(file + ": no object");
        }

        private static GameObject ReadObject(string text, int line, List<(Component, string, string, int)> fields)
        {
            List<string> parts = Split(text, '|');
            List<string> head = Split(parts[0], ' ');
            var go = new GameObject(Unquote(head[0]), false);
            foreach (string token in head.Skip(1))
            {
                if (token == "inactive")
                    go.SetActive(false);
                else if (token[0] == '@')
                    go.transform.localPosition = (Vector3)Value(token.Substring(1), typeof(Vector3), go);
                else if (token.StartsWith("yaw=", StringComparison.Ordinal))
                    go.transform.localRotation = Quaternion.Euler(0f, Number(token.Substring(4)), 0f);
                else if (token.StartsWith("layer=", StringComparison.Ordinal) && Array.IndexOf(Engine.LayerNames, token.Substring(6)) >= 0)
                    go.layer = Array.IndexOf(Engine.LayerNames, token.Substring(6));
                else
                    throw new InvalidDataException("unknown '" + token + "'");
            }
            foreach (string spec in parts.Skip(1).SelectMany(p => Split(p, ';')))
            {
                List<string> tokens = Split(spec, ' ');
                Component c = go.AddComponent(ComponentType(tokens[0]));
                foreach (string assignment in tokens.Skip(1))
                {
                    int eq = assignment.IndexOf('=');
                    if (eq <= 0)
                        throw new InvalidDataException("expected field=value, not '" + assignment + "'");
                    fields.Add((c, assignment.Substring(0, eq), assignment.Substring(eq + 1), line));
                }
            }
            return go;
        }

        // `Parent.Field=value` reaches into nested [Serializable] objects (created when null).
        private static void Assign(object owner, string path, string value, GameObject root)
        {
            string[] names = path.Split('.');
            for (int i = 0; ; i++)
            {
                MemberInfo member = Member(owner.GetType(), names[i])
                    ?? throw new InvalidDataException(owner.GetType().Name + " has no field '" + names[i] + "'");
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                Type type = field?.FieldType ?? property.PropertyType;
                bool last = i == names.Length - 1;
                object inner = last ? Value(value, type, root) : field != null ? field.GetValue(owner) : property.GetValue(owner);
                if (last || inner == null)
                {
                    if (!last)
                        inner = Activator.CreateInstance(type, true);
                    if (field != null)
                        field.SetValue(owner, inner);
                    else
                        property.SetValue(owner, inner);
                }
                if (last)
                    return;
                owner = inner;
            }
        }

        // A public or [SerializeField] field (base classes too), else a public settable property.
        private static MemberInfo Member(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    return f;
            }
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            return p?.GetSetMethod() != null ? p : null;
        }

        private static object Value(string text, Type type, GameObject root)
        {
            string s = Unquote(text);
            if (type == typeof(string))
                return s;
            if (s == "null" && !type.IsValueType)
                return null;
            if (type.IsEnum)
                return Enum.Parse(type, s);
            if (type == typeof(bool))
                return bool.Parse(s);
            if (type.IsPrimitive)
                return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            if (type.IsArray || Serializer.IsList(type))
            {
                Type element = Serializer.ElementType(type);
                object[] items = Split(s, ',').Select(item => Value(item, element, root)).ToArray();
                IList result = type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Length; i++)
                {
                    if (type.IsArray)
                        result[i] = items[i];
                    else
                        result.Add(items[i]);
                }
                return result;
            }
            if (typeof(Object).IsAssignableFrom(type))
                return Reference(s, type, root);
            float[] n = Split(s, ',').Select(Number).ToArray();
            if (type == typeof(Quaternion))
                return n.Length == 1 ? Quaternion.Euler(0f, n[0], 0f) : Quaternion.Euler(n[0], n[1], n[2]);
            ConstructorInfo ctor = type.GetConstructor(n.Select(x => typeof(float)).ToArray());
            return type.IsValueType && ctor != null ? ctor.Invoke(n.Cast<object>().ToArray())
                : throw new InvalidDataException("can't read a " + type.Name + " from '" + s + "'");
        }

        // A GameObject or component by its path from the root ("." is the root), else an asset from Resources.
        private static object Reference(string path, Type type, GameObject root)
        {
            Transform found = type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type) ? null
                : path == "." ? root.transform : root.transform.Find(path);
            object value = found is null ? Resources.Load(path, type) : type == typeof(GameObject) ? found.gameObject : found.GetComponent(type);
            return value ?? throw new InvalidDataException("no " + type.Name + " '" + path + "' in the prefab or Resources");
        }

        // A component class by name (or full name) among the loaded assemblies.
        private static Type ComponentType(string name)
        {
            if (!_types.TryGetValue(name, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).FirstOrDefault(t => t != null && (t.Name == name || t.FullName == name)
                    && !t.IsAbstract && typeof(Component).IsAssignableFrom(t)) ?? throw new InvalidDataException("unknown component '" + name + "'");
                _types[name] = type;
            }
            return type;
        }

        private static Type[] Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        private static float Number(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        private static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        // Splits outside double quotes (' ' = any white space), trims, drops empty pieces.
        private static List<string> Split(string s, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            foreach (char ch in s + separator)
            {
                quoted ^= ch == '"';
                if (quoted || (ch != separator && !(separator == ' ' && char.IsWhiteSpace(ch))))
                    current.Append(ch);
                else
                {
                    if (current.ToString().Trim().Length > 0)
                        parts.Add(current.ToString().Trim());
                    current.Clear();
                }
            }
            return parts;
        }
    }
}
