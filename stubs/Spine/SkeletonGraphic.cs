// Stand-in for the Spine runtime (Spine, Spine.Unity): every animation lasts a fixed 1 s of EngineLoop time.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal int m_Track;
        internal bool m_Loop, m_Finished;
        internal float m_Time;

        public event AnimationState.TrackEntryDelegate Complete;

        internal void RaiseComplete()
        {
            Complete?.Invoke(this);
        }
    }

    public class AnimationState
    {
        public const float Length = 1f;

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // The animation name is ignored, so any name is accepted, whereas Spine throws
            // ArgumentException for a name the skeleton data does not contain.
            TrackEntry e = new TrackEntry { m_Track = trackIndex, m_Loop = loop };
            m_Tracks[trackIndex] = e;
            return e;
        }

        internal void Update(float dt)
        {
            foreach (TrackEntry e in new List<TrackEntry>(m_Tracks.Values))
            {
                if (e.m_Finished)
                {
                    continue;
                }
                e.m_Time += dt;
                while (e.m_Time >= Length - 1e-5f && !e.m_Finished && m_Tracks.TryGetValue(e.m_Track, out TrackEntry cur) && cur == e)
                {
                    e.m_Time -= Length;
                    e.m_Finished = !e.m_Loop;
                    try
                    {
                        e.RaiseComplete();
                    }
                    catch (System.Exception ex)
                    {
                        EngineLoop.Report(ex);
                    }
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        static readonly List<SkeletonGraphic> s_Live = new List<SkeletonGraphic>();
        static bool s_Hooked;

        Spine.AnimationState m_State;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (m_State == null)
                {
                    m_State = new Spine.AnimationState();
                    s_Live.Add(this);
                    if (!s_Hooked)
                    {
                        s_Hooked = true;
                        EngineLoop.Ticked += Tick;
                    }
                }
                return m_State;
            }
        }

        static void Tick(float dt)
        {
            s_Live.RemoveAll(g => g == null);
            foreach (SkeletonGraphic g in s_Live.ToArray())
            {
                if (g != null && g.enabled && g.gameObject.activeInHierarchy)
                {
                    g.m_State.Update(dt);
                }
            }
        }
    }
}
