// Stands in for part of the Unity engine: Resources, TextAsset, the prefab asset loader (JSON prefabs) and Instantiate's copying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Unity reads more text extensions as TextAsset, such as .bytes, .xml, .html and .yaml,
        /// but this stub looks only for these three.
        /// </summary>
        static readonly string[] s_TextExt = { ".txt", ".json", ".csv" };

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        // A Sprite or AudioClip: a blank placeholder; a GameObject: a prefab (.json); a TextAsset: a text file.
        public static Object Load(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string last = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Sprite))
            {
                // Unity returns null for a sprite that is not found under Resources, but here any
                // path gives a blank sprite named after its last segment, and no file is read.
                return Sprite.Placeholder(last);
            }
            if (type == typeof(AudioClip))
            {
                // As with sprites, any path gives a blank clip, cached per path, whether or not a
                // file exists, where Unity would return null for a missing asset.
                return Cached("clip:" + path, () => new AudioClip { name = last });
            }
            if (type == typeof(GameObject))
            {
                // Unity loads a prefab asset, but this stub builds the GameObject from a .json
                // file under the Resources folder next to the executable.
                var json = FindFile(path, ".json");
                return json == null ? null : Assets.LoadPrefab(path, json);
            }
            // Any other requested type gives null here, including typeof(Object), where Unity
            // would return a matching asset of that type.
            if (type != typeof(TextAsset))
            {
                return null;
            }
            var file = FindFile(path, s_TextExt);
            return file == null ? null : Cached("text:" + path, () => new TextAsset(File.ReadAllText(file)) { name = last });
        }

        static Object Cached(string key, Func<Object> make)
        {
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(key, out var o) || o.m_Destroyed)
                {
                    s_Cache[key] = o = make();
                }
                return o;
            }
        }

        static string FindFile(string path, params string[] exts)
        {
            foreach (var ext in exts)
            {
                var f = Path.Combine(Root, path + ext);
                if (File.Exists(f))
                {
                    return f;
                }
            }
            var dir = Root;
            var parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
            {
                dir = Directory.Exists(dir) ? Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            }
            if (dir == null || !Directory.Exists(dir))
            {
                return null;
            }
            foreach (var ext in exts)
            {
                var f = Array.Find(Directory.GetFiles(dir), d => string.Equals(Path.GetFileName(d), parts[parts.Length - 1] + ext, StringComparison.OrdinalIgnoreCase));
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }
    }

    internal static class Assets
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, ConstructorInfo> s_Ctors = new Dictionary<Type, ConstructorInfo>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

        // Creates an instance as Unity does: the parameterless constructor (any access) if there is one, else an uninitialized object.
        internal static object Create(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            ConstructorInfo c;
            lock (s_Ctors)
            {
                if (!s_Ctors.TryGetValue(t, out c))
                {
                    s_Ctors[t] = c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                }
            }
            return c != null ? c.Invoke(BindingFlags.DoNotWrapExceptions, null, null, null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Whether Unity would serialize a value of this type.
        internal static bool Serializable(Type t, bool top = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return top && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return top && Serializable(t.GetGenericArguments()[0], false);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer)
            {
                return false;
            }
            return IsStub(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
        }

        static bool IsBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ValueType);

        // Serialized fields: public or [SerializeField] of serializable kinds, base classes first; every field of a stand-in type.
        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var r))
                {
                    return r;
                }
                var l = new List<FieldInfo>();
                for (var t = type; !IsBase(t); t = t.BaseType)
                {
                    int at = 0;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            continue;
                        }
                        if (IsStub(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)))
                        {
                            l.Insert(at++, f);
                        }
                    }
                }
                return s_Fields[type] = l.ToArray();
            }
        }

        internal static FieldInfo Field(Type type, string name) => Array.Find(Fields(type), f => f.Name == name);

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var m) ? m : o;
            }
            var t = v.GetType();
            if (t.IsValueType)
            {
                return v;
            }
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return r;
            }
            if (v is IList list)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var e in list)
                {
                    r.Add(CopyValue(e, map, depth));
                }
                return r;
            }
            if (depth > 10)
            {
                return null;
            }
            var n = Create(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        // worldPositionStays: keep the original's world placement, else its local placement under parent.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null or not a GameObject or Component.");
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, map);
            foreach (var kv in map)
            {
                if (kv.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, kv.Value, map, 0);
                }
            }
            root.name = src.name + "(Clone)";
            Transform rt = root.m_Transform, st = src.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            if (worldPositionStays)
            {
                rt.position = st.position;
                if (parent != null)
                {
                    rt.localScale = Transform.Div(st.lossyScale, parent.lossyScale);
                }
            }
            if (root.activeInHierarchy)
            {
                root.ActivateTree();
            }
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, true);
            g.m_ActiveSelf = s.m_ActiveSelf;
            if (s.m_Transform is RectTransform)
            {
                g.UseRect();
            }
            g.m_Transform.CopyFrom(s.m_Transform);
            map[s] = g;
            map[s.m_Transform] = g.m_Transform;
            foreach (var c in s.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                var n = (Component)Create(c.GetType());
                if (n is Behaviour b)
                {
                    b.m_Disabled = ((Behaviour)c).m_Disabled;
                }
                g.Attach(n);
                map[c] = n;
            }
            foreach (var ct in s.m_Transform.m_Children)
            {
                if (ct.m_Destroyed)
                {
                    continue;
                }
                var cg = CopyTree(ct.m_GameObject, map);
                cg.m_Transform.m_Parent = g.m_Transform;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        internal static Type FindType(string name)
        {
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out var t))
                {
                    return t;
                }
                t = Search(name);
                if (t == null)
                {
                    foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    {
                        try
                        {
                            Assembly.Load(AssemblyName.GetAssemblyName(dll));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    t = Search(name);
                }
                return s_Types[name] = t;
            }
        }

        static Type Search(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        // Prefab JSON: {"name", "active", "components": {"Full.Type.Name": {member: value}}, "children": [...]}; cached per path.
        internal static GameObject LoadPrefab(string path, string file)
        {
            lock (s_Prefabs)
            {
                if (s_Prefabs.TryGetValue(path, out var g) && !g.m_Destroyed)
                {
                    return g;
                }
                var opts = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                using (var doc = JsonDocument.Parse(File.ReadAllText(file), opts))
                {
                    var sets = new List<(GameObject, Type, JsonElement)>();
                    g = Build(doc.RootElement, null, sets, path.Substring(path.LastIndexOf('/') + 1));
                    s_Prefabs[path] = g;
                    foreach (var (go, type, fields) in sets)
                    {
                        var target = typeof(Transform).IsAssignableFrom(type) ? go.transform : (object)go.GetComponent(type);
                        if (target != null && fields.ValueKind == JsonValueKind.Object)
                        {
                            SetMembers(target, fields, g, path);
                        }
                    }
                }
                return g;
            }
        }

        static GameObject Build(JsonElement n, Transform parent, List<(GameObject, Type, JsonElement)> sets, string defaultName)
        {
            var g = new GameObject(n.TryGetProperty("name", out var nm) ? nm.GetString() : defaultName, false);
            if (n.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False)
            {
                g.m_ActiveSelf = false;
            }
            if (parent is not null)
            {
                g.m_Transform.m_Parent = parent;
                parent.m_Children.Add(g.m_Transform);
            }
            if (n.TryGetProperty("components", out var cs))
            {
                foreach (var p in cs.EnumerateObject())
                {
                    var type = FindType(p.Name);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogWarning("Prefab " + defaultName + ": unknown component type " + p.Name);
                        continue;
                    }
                    if (g.AddComponent(type) != null)
                    {
                        sets.Add((g, type, p.Value));
                    }
                }
            }
            if (n.TryGetProperty("children", out var ch))
            {
                foreach (var c in ch.EnumerateArray())
                {
                    Build(c, g.m_Transform, sets, "GameObject");
                }
            }
            return g;
        }

        static void SetMembers(object target, JsonElement obj, GameObject root, string prefab)
        {
            var type = target.GetType();
            foreach (var p in obj.EnumerateObject())
            {
                try
                {
                    var f = Field(type, p.Name);
                    if (f != null)
                    {
                        f.SetValue(target, Convert(p.Value, f.FieldType, root, prefab));
                        continue;
                    }
                    PropertyInfo pi = null;
                    for (var t = type; pi == null && t != null; t = t.BaseType)
                    {
                        pi = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    }
                    if (pi != null && pi.CanWrite)
                    {
                        pi.SetValue(target, Convert(p.Value, pi.PropertyType, root, prefab));
                        continue;
                    }
                    Debug.LogWarning("Prefab " + prefab + ": no field or property " + p.Name + " on " + type.FullName);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Prefab " + prefab + ": cannot set " + type.Name + "." + p.Name + ": " + e.Message);
                }
            }
        }

        static float[] Floats(JsonElement v)
        {
            var l = new List<float>();
            foreach (var e in v.EnumerateArray())
            {
                l.Add((float)e.GetDouble());
            }
            while (l.Count < 4)
            {
                l.Add(l.Count == 3 ? 1f : 0f);
            }
            return l.ToArray();
        }

        internal static object Convert(JsonElement v, Type t, GameObject root, string prefab)
        {
            var k = v.ValueKind;
            if (k == JsonValueKind.Null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            if (t == typeof(string))
            {
                return k == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return k == JsonValueKind.True || (k == JsonValueKind.Number && v.GetDouble() != 0);
            }
            if (t.IsEnum)
            {
                return k == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive)
            {
                double d = k == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (k == JsonValueKind.Array && (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Quaternion)))
            {
                var f = Floats(v);
                if (t == typeof(Vector2))
                {
                    return new Vector2(f[0], f[1]);
                }
                if (t == typeof(Vector3))
                {
                    return new Vector3(f[0], f[1], f[2]);
                }
                if (t == typeof(Color))
                {
                    return new Color(f[0], f[1], f[2], f[3]);
                }
                return v.GetArrayLength() == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.identity;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return k == JsonValueKind.String ? Reference(v.GetString(), t, root, prefab) : null;
            }
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var items = k == JsonValueKind.Array ? new List<JsonElement>(v.EnumerateArray()) : new List<JsonElement> { v };
                var a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    a.SetValue(Convert(items[i], et, root, prefab), i);
                }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in k == JsonValueKind.Array ? new List<JsonElement>(v.EnumerateArray()) : new List<JsonElement> { v })
                {
                    l.Add(Convert(e, et, root, prefab));
                }
                return l;
            }
            if (k == JsonValueKind.Object)
            {
                var o = Create(t);
                SetMembers(o, v, root, prefab);
                return o;
            }
            throw new FormatException("cannot read " + v.GetRawText() + " as " + t.Name);
        }

        static void Named(Transform t, string name, List<Transform> found)
        {
            foreach (var c in t.m_Children)
            {
                if (c.m_GameObject.name == name)
                {
                    found.Add(c);
                }
                Named(c, name, found);
            }
        }

        // A path from the prefab root ("." = root; a bare name also finds a unique descendant), or "@Path" for another prefab.
        static Object Reference(string s, Type t, GameObject root, string prefab)
        {
            bool asset = s.StartsWith("@");
            if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(TextAsset))
            {
                return asset || t == typeof(TextAsset) ? Resources.Load(s.TrimStart('@'), t) : t == typeof(Sprite) ? Sprite.Placeholder(s) : Resources.Load(s, t);
            }
            GameObject g;
            if (asset)
            {
                g = Resources.Load<GameObject>(s.Substring(1));
            }
            else
            {
                var p = s == "." || s.Length == 0 ? root.m_Transform : root.m_Transform.Find(s);
                if (p == null && s.StartsWith(root.name + "/"))
                {
                    p = root.m_Transform.Find(s.Substring(root.name.Length + 1));
                }
                if (p == null && s.IndexOf('/') < 0)
                {
                    var named = new List<Transform>();
                    Named(root.m_Transform, s, named);
                    p = named.Count == 1 ? named[0] : null;
                }
                g = p?.m_GameObject;
            }
            if (g == null)
            {
                Debug.LogWarning("Prefab " + prefab + ": no object at " + s);
                return null;
            }
            if (t.IsInstanceOfType(g))
            {
                return g;
            }
            return typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : null;
        }
    }
}
