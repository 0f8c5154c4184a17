// Stand-in for the DOTween plug-in (DG.Tweening): linear tweens advanced by UnityEngine.EngineLoop.Ticked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three curves exist here, and SetEase drops them anyway, while DOTween's Ease has many
    /// more.
    /// </summary>
    public enum Ease { Unset, Linear, OutBack }

    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public abstract class Tween
    {
        static readonly List<Tween> s_Active = new List<Tween>();
        static bool s_Hooked;

        internal readonly object m_Target;
        internal float m_Duration;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal TweenCallback m_OnComplete;
        internal bool m_Started, m_Done, m_Killed;
        float m_Elapsed;

        internal Tween(object target, float duration)
        {
            m_Target = target;
            m_Duration = duration;
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Ticked += Tick;
            }
            s_Active.Add(this);
        }

        internal virtual float Duration { get { return m_Duration; } }
        internal float FullDuration { get { return Duration * Math.Max(m_Loops, 1); } }
        internal virtual bool TargetGone { get { return m_Target is UnityEngine.Object o && o == null; } }
        internal abstract void Startup();
        internal abstract void Set(float t);

        // pos: time inside the whole tween (all loops); applies the value for that time
        internal void Goto(float pos)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float d = Duration;
            if (d <= 0f)
            {
                Set(1f);
                return;
            }
            float last = m_Loops < 0 ? float.MaxValue : Math.Max(m_Loops, 1) - 1;
            int loop = (int)Math.Min(Math.Floor(pos / d), last);
            float t = Math.Clamp((pos - loop * d) / d, 0f, 1f);
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Set(t);
        }

        /// <summary>
        /// Kill is internal here, so callers have only DOKill, while DOTween exposes Kill on every
        /// tween, with an option to complete it first.
        /// </summary>
        internal void Kill()
        {
            m_Killed = true;
            s_Active.Remove(this);
        }

        internal static int KillTarget(object target)
        {
            int n = 0;
            foreach (Tween t in s_Active.ToArray())
            {
                if (ReferenceEquals(t.m_Target, target))
                {
                    t.Kill();
                    n++;
                }
            }
            return n;
        }

        internal static void Call(TweenCallback cb)
        {
            try
            {
                cb?.Invoke();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
        }

        static void Tick(float dt)
        {
            foreach (Tween t in s_Active.ToArray())
            {
                if (t.m_Killed)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.Kill();
                    continue;
                }
                t.m_Elapsed += dt;
                bool done = t.m_Loops >= 0 && t.m_Elapsed >= t.FullDuration - 1e-5f;
                t.Goto(done ? t.FullDuration : t.m_Elapsed);
                if (done)
                {
                    t.Kill();
                    Call(t.m_OnComplete);
                }
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Startup;
        readonly Action<float> m_Set;

        internal Tweener(object target, float duration, Action startup, Action<float> set) : base(target, duration)
        {
            m_Startup = startup;
            m_Set = set;
        }

        internal override void Startup() { m_Startup(); }
        internal override void Set(float t) { m_Set(t); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> m_Items = new List<Tween>();

        internal Sequence() : base(null, 0f) { }

        public Sequence Append(Tween t)
        {
            t.Kill();
            t.m_Killed = false;
            m_Items.Add(t);
            return this;
        }

        internal override float Duration
        {
            get
            {
                float d = 0f;
                foreach (Tween t in m_Items)
                {
                    d += t.FullDuration;
                }
                return d;
            }
        }

        internal override bool TargetGone
        {
            get
            {
                foreach (Tween t in m_Items)
                {
                    if (t.TargetGone)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal override void Startup() { }

        internal override void Set(float t)
        {
            float pos = t * Duration, off = Duration;
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                Tween c = m_Items[i];
                off -= c.FullDuration;
                if (pos <= off && c.m_Started)
                {
                    c.Goto(0f);
                    c.m_Done = false;
                }
            }
            off = 0f;
            foreach (Tween c in m_Items)
            {
                if (pos < off)
                {
                    break;
                }
                float f = c.FullDuration;
                c.Goto(Math.Min(pos - off, f));
                if (pos >= off + f && !c.m_Done)
                {
                    c.m_Done = true;
                    Call(c.m_OnComplete);
                }
                off += f;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        // Motion stays linear.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Every tween stays linear here, while DOTween applies the chosen curve and uses
            // OutQuad when none is set.
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // DOTween ignores SetLoops once a tween has started, but this stub changes the loop
            // count at any time, mid-run included.
            t.m_Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops;
            t.m_LoopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(Component target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = get(), t => set(from + (end - from) * t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.position, v => target.position = v, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, duration, () => target.localScale, v => target.localScale = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOFade(this UnityEngine.UI.Text target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * t;
                target.color = c;
            });
        }

        public static int DOKill(this Component target)
        {
            return Tween.KillTarget(target);
        }
    }
}
