// Stands in for part of the Unity engine: MonoBehaviour, the player loop (EngineLoop), coroutines and yield instructions, Time, Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, OnDisable = 4, OnDestroy = 5;
        static readonly string[] s_Names = { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> s_Messages = new Dictionary<Type, MethodInfo[]>();

        internal bool m_Awoken, m_Started, m_OnEnabled;

        internal bool Runnable => !m_Destroyed && !m_Disabled && m_Awoken && m_GameObject is not null && m_GameObject.activeInHierarchy;

        static MethodInfo[] Messages(Type type)
        {
            lock (s_Messages)
            {
                if (!s_Messages.TryGetValue(type, out var ms))
                {
                    ms = new MethodInfo[s_Names.Length];
                    for (int i = 0; i < ms.Length; i++)
                    {
                        for (var t = type; ms[i] == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                        {
                            ms[i] = t.GetMethod(s_Names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                null, Type.EmptyTypes, null);
                        }
                    }
                    s_Messages[type] = ms;
                }
                return ms;
            }
        }

        internal void Send(int msg)
        {
            var m = Messages(GetType())[msg];
            if (m == null)
            {
                return;
            }
            try
            {
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // whereas Unity allows this for Start but not for Awake or Update.
                if (m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator e && !m_Destroyed)
                {
                    StartCoroutine(e);
                }
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
        }

        internal override void OnActivate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Send(Awake);
                if (m_Destroyed || !m_GameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (!m_Disabled && !m_OnEnabled)
            {
                m_OnEnabled = true;
                Send(OnEnable);
            }
        }

        internal override void OnDeactivate()
        {
            if (m_OnEnabled)
            {
                m_OnEnabled = false;
                Send(OnDisable);
            }
            StopAllCoroutines();
        }

        internal override void OnEnabledChanged()
        {
            if (!m_Awoken || m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!m_Disabled && !m_OnEnabled)
            {
                m_OnEnabled = true;
                Send(OnEnable);
            }
            else if (m_Disabled && m_OnEnabled)
            {
                m_OnEnabled = false;
                Send(OnDisable);
            }
        }

        internal override void OnDestroying()
        {
            OnDeactivate();
            if (m_Awoken)
            {
                Send(OnDestroy);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_Destroyed || m_GameObject is null || !m_GameObject.m_Live || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop.s_Coroutines.Add(c);
            c.Run();
            return c;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines()
        {
            foreach (var c in EngineLoop.s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, this))
                {
                    c.Stop();
                }
            }
        }
    }

    public static class EngineLoop
    {
        public static event Action<float> Ticked;
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> s_Delayed = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Transform> s_Detach = new List<Transform>();

        /// <summary>
        /// Exceptions from messages, coroutines and Ticked handlers are logged as in Unity, and are
        /// also kept in Errors for the host to read; only Reset clears that list.
        /// </summary>
        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        /// <summary>
        /// One call is one frame, in this order: Start for each runnable behaviour not yet started,
        /// then Update for every started one, including those started this frame, then coroutines,
        /// then Ticked handlers, then due delayed destroys. Behaviours added during the frame wait
        /// for the next call because the list is copied first.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            Input.BeginFrame();
            Flush();
            var bs = s_Behaviours.ToArray();
            foreach (var b in bs)
            {
                if (!b.m_Started && b.Runnable)
                {
                    b.m_Started = true;
                    b.Send(MonoBehaviour.Start);
                }
            }
            foreach (var b in bs)
            {
                if (b.m_Started && b.Runnable)
                {
                    b.Send(MonoBehaviour.Update);
                }
            }
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                c.Run();
            }
            var h = Ticked;
            if (h != null)
            {
                foreach (Action<float> d in h.GetInvocationList())
                {
                    try
                    {
                        d(Time.deltaTime);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }
            var due = s_Delayed.FindAll(kv => Time.s_Time + 1e-5 >= kv.Value);
            s_Delayed.RemoveAll(kv => Time.s_Time + 1e-5 >= kv.Value);
            foreach (var kv in due)
            {
                Object.Destroy(kv.Key);
            }
            Flush();
            Input.EndFrame();
        }

        static void Flush()
        {
            foreach (var t in s_Detach)
            {
                t.m_Parent?.m_Children.Remove(t);
            }
            s_Detach.Clear();
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent is null)
                {
                    Object.DestroyImmediate(go);
                }
            }
            foreach (var go in s_Objects.ToArray())
            {
                Object.DestroyImmediate(go);
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Delayed.Clear();
            s_Detach.Clear();
            Errors.Clear();
            Time.Reset();
            Input.Reset();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;

        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove => m_Completed -= value;
        }

        protected void SetDone()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            var c = m_Completed;
            m_Completed = null;
            c?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        static readonly object s_Go = new object();
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait = s_Go;
        int m_Frame;
        double m_Until;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            EngineLoop.s_Coroutines.Remove(this);
        }

        // Yields are null (the next frame), WaitForSeconds or a nested IEnumerator (run at once).
        bool Ready() => m_Wait == s_Go || (Time.frameCount > m_Frame && (!(m_Wait is WaitForSeconds) || Time.s_Time + 1e-5 >= m_Until));

        internal void Run()
        {
            while (!m_Done && Ready())
            {
                var top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                    Stop();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    m_Wait = s_Go;
                    if (m_Stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2)
                {
                    m_Stack.Push(e2);
                    m_Wait = s_Go;
                    continue;
                }
                // Any yielded object other than WaitForSeconds resumes one frame later, so an
                // AsyncOperation or another Coroutine is not waited on, whereas Unity waits for
                // the operation to finish or the coroutine to end.
                m_Wait = y;
                m_Frame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    m_Until = Time.s_Time + w.m_Seconds;
                }
            }
        }
    }

    public static class Time
    {
        internal static double s_Time;
        static float s_Delta;

        public static float time => (float)s_Time;
        public static float deltaTime => s_Delta;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Unity measures the real time between frames, but here time moves only by the amount the
        /// host passes to Step, so deltaTime equals that amount exactly.
        /// </summary>
        internal static void Advance(float seconds)
        {
            s_Delta = seconds;
            s_Time += seconds;
            frameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_Delta = 0;
            frameCount = 0;
        }
    }

    // Keys queued by the host are down during the next Step.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();

        public static void QueueKeyDown(KeyCode key) => s_Queued.Add(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Queued);
            s_Queued.Clear();
        }
        internal static void EndFrame() => s_Down.Clear();
        internal static void Reset()
        {
            s_Down.Clear();
            s_Queued.Clear();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
