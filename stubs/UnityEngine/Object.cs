// Stands in for part of the Unity engine: Object, GameObject, Component, Behaviour, Transform, RectTransform, field attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_Id = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name;

        public virtual string name { get => m_Name; set => m_Name = value; }
        internal static int NextId() => ++s_NextId;

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool x = Alive(a), y = Alive(b);
            return x && y ? ReferenceEquals(a, b) : x == y;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Assets.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Assets.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Assets.Clone(original, parent, worldPositionStays);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj))
            {
                return;
            }
            if (t > 0f)
            {
                EngineLoop.s_Delayed.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
                return;
            }
            // Unlike Unity, which keeps a destroyed object alive and comparing non-null until the
            // end of the frame, a zero-delay Destroy here marks it destroyed at once. A destroyed
            // component also leaves its GameObject's list straight away, so `== null` and
            // GetComponent see the destruction in the same frame.
            DestroyNow(obj, true);
        }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj, false);

        internal static void DestroyNow(Object obj, bool deferDetach)
        {
            if (!Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.DestroyTree(deferDetach);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                c.OnDestroying();
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static IEnumerable<Object> Found(Type type)
        {
            foreach (var go in EngineLoop.s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (var c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in Found(typeof(T)))
            {
                return (T)o;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => new List<Object>(Found(typeof(T))).ConvertAll(o => (T)o).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_Live;

        public GameObject() : this("New Game Object", true) { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components)
            {
                AddComponent(t);
            }
        }
        internal GameObject(string name, bool live)
        {
            this.name = name;
            m_Live = live;
            m_Transform = new Transform();
            Attach(m_Transform);
            if (live)
            {
                EngineLoop.s_Objects.Add(this);
            }
        }

        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            ActivationChanged(before);
        }

        internal void ActivationChanged(bool before)
        {
            bool after = activeInHierarchy;
            if (!m_Live || before == after)
            {
                return;
            }
            if (after)
            {
                ActivateTree();
            }
            else
            {
                DeactivateTree();
            }
        }

        internal void ActivateTree()
        {
            foreach (var c in m_Components.ToArray())
            {
                if (!c.m_Destroyed && activeInHierarchy)
                {
                    c.OnActivate();
                }
            }
            foreach (var t in m_Transform.m_Children.ToArray())
            {
                var g = t.m_GameObject;
                if (!g.m_Destroyed && g.m_ActiveSelf && activeInHierarchy)
                {
                    g.ActivateTree();
                }
            }
        }

        internal void DeactivateTree()
        {
            foreach (var c in m_Components.ToArray())
            {
                c.OnDeactivate();
            }
            foreach (var t in m_Transform.m_Children.ToArray())
            {
                if (t.m_GameObject.m_ActiveSelf)
                {
                    t.m_GameObject.DeactivateTree();
                }
            }
        }

        internal void DestroyTree(bool deferDetach)
        {
            if (m_Live)
            {
                DeactivateTree();
            }
            MarkDestroyed();
            var p = m_Transform.m_Parent;
            if (p is not null)
            {
                if (deferDetach)
                {
                    EngineLoop.s_Detach.Add(m_Transform);
                }
                else
                {
                    p.m_Children.Remove(m_Transform);
                }
            }
        }

        void MarkDestroyed()
        {
            foreach (var t in m_Transform.m_Children.ToArray())
            {
                if (!t.m_GameObject.m_Destroyed)
                {
                    t.m_GameObject.MarkDestroyed();
                }
            }
            foreach (var c in m_Components.ToArray())
            {
                if (m_Live)
                {
                    c.OnDestroying();
                }
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c.m_Id == 0)
            {
                c.m_Id = NextId();
            }
            m_Components.Add(c);
            if (m_Live && c is MonoBehaviour mb)
            {
                EngineLoop.s_Behaviours.Add(mb);
            }
        }

        internal RectTransform UseRect()
        {
            if (m_Transform is RectTransform rt)
            {
                return rt;
            }
            var old = m_Transform;
            var r = new RectTransform();
            r.CopyFrom(old);
            r.m_GameObject = this;
            r.m_Parent = old.m_Parent;
            if (r.m_Parent is not null)
            {
                r.m_Parent.m_Children[r.m_Parent.m_Children.IndexOf(old)] = r;
            }
            r.m_Children = old.m_Children;
            foreach (var c in r.m_Children)
            {
                c.m_Parent = r;
            }
            m_Components[m_Components.IndexOf(old)] = r;
            m_Transform = r;
            old.m_Destroyed = true;
            return r;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            // A destroyed GameObject gives null here, unlike Unity, which throws a
            // MissingReferenceException when a destroyed object is used.
            if (m_Destroyed)
            {
                return null;
            }
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                return UseRect();
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: cannot add " + componentType);
                return null;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(rc.m_Type0) == null)
                {
                    AddComponent(rc.m_Type0);
                }
            }
            var c = (Component)Assets.Create(componentType);
            Attach(c);
            if (m_Live && activeInHierarchy)
            {
                c.OnActivate();
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, includeInactive, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(l, includeInactive, false);
            return l.ToArray();
        }
        internal void Collect<T>(List<T> l, bool includeInactive, bool firstOnly)
        {
            if (m_Destroyed || (!includeInactive && !activeInHierarchy))
            {
                return;
            }
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                {
                    l.Add(t);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (var ch in m_Transform.m_Children.ToArray())
            {
                ch.m_GameObject.Collect(l, includeInactive, firstOnly);
                if (firstOnly && l.Count > 0)
                {
                    return;
                }
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public override string name
        {
            get => m_GameObject?.name;
            set
            {
                if (m_GameObject is not null)
                {
                    m_GameObject.name = value;
                }
            }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual void OnActivate() { }
        internal virtual void OnDeactivate() { }
        internal virtual void OnDestroying() { }
    }

    public class Behaviour : Component
    {
        internal bool m_Disabled;

        public bool enabled
        {
            get => !m_Disabled;
            set
            {
                if (enabled == value)
                {
                    return;
                }
                m_Disabled = !value;
                OnEnabledChanged();
            }
        }
        internal virtual void OnEnabledChanged() { }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Vector3 m_LocalScale = Vector3.one;
        Quaternion m_LocalRotation = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        /// <summary>
        /// World position applies only the parents' positions and scales and ignores every
        /// rotation, unlike Unity, so a rotated parent does not turn its children's positions.
        /// </summary>
        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        /// <summary>
        /// Unity's TransformPoint applies position, rotation and scale, but this stub applies only
        /// position and lossyScale. For example, a parent at (1, 0, 0) with scale (2, 2, 2) maps
        /// (1, 1, 0) to (3, 2, 0) whatever its rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Div(p - position, lossyScale);
        internal static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t is not null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p.m_Destroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: cannot parent a transform under its own child");
                return;
            }
            Vector3 wp = position, ws = lossyScale;
            bool before = m_GameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                m_LocalScale = p == null ? ws : Div(ws, p.lossyScale);
            }
            m_GameObject.ActivationChanged(before);
        }

        public void SetAsLastSibling()
        {
            if (m_Parent?.m_Children.Remove(this) == true)
            {
                m_Parent.m_Children.Add(this);
            }
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0 || part == ".")
                {
                    continue;
                }
                t = t.m_Children.Find(c => !c.m_Destroyed && c.m_GameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        internal virtual void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalScale = t.m_LocalScale;
            m_LocalRotation = t.m_LocalRotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// In Unity, anchoredPosition is the pivot's offset from the anchor reference point. This
        /// stub ignores anchors and pivot, so it reads and writes only the x and y of localPosition
        /// and keeps z.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Unity also has constructors that take two or three required types, but this stub stores
        /// only one.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
