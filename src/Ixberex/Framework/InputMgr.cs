/*
 * Relays EasyTouch gestures to registered IInputObserver objects. OnSingletonInit subscribes once
 * to six EasyTouch events; touch start records whether the touch began over UI, and later drag
 * events pass that flag on to observers.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;

namespace Ixberex
{
    public interface IInputObserver
    {
        void On_TouchStart(Gesture gesture);
        void On_TouchDown(Gesture gesture);
        void On_TouchUp(Gesture gesture);
        void On_Swipe(Gesture gesture);
        void On_Drag(Gesture gesture, bool isTouchStartFromUI);
        void On_LongTap(Gesture gesture);
    }

    /// <summary>Forwards the EasyTouch events to its observers.</summary>
    public class InputMgr : TSingleton<InputMgr>
    {
        private readonly List<IInputObserver> m_Observers = new List<IInputObserver>();
        private bool m_IsTouchStartFromUI;

        public override void OnSingletonInit()
        {
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchDown += g => Forward(o => o.On_TouchDown(g));
            EasyTouch.On_TouchUp += g => Forward(o => o.On_TouchUp(g));
            EasyTouch.On_Swipe += g => Forward(o => o.On_Swipe(g));
            EasyTouch.On_Drag += g => Forward(o => o.On_Drag(g, m_IsTouchStartFromUI));
            EasyTouch.On_LongTap += g => Forward(o => o.On_LongTap(g));
        }

        public void AddTouchObserver(IInputObserver observer)
        {
            // Null and duplicate observers are ignored, so each observer gets one call per event.
            if (observer != null && !m_Observers.Contains(observer))
            {
                m_Observers.Add(observer);
            }
        }

        public void RemoveTouchObserver(IInputObserver observer)
        {
            m_Observers.Remove(observer);
        }

        private void OnTouchStart(Gesture gesture)
        {
            // Kept until the next touch start, so every drag of that touch reports where it began.
            m_IsTouchStartFromUI = gesture.isOverGui;
            Forward(o => o.On_TouchStart(gesture));
        }

        private void Forward(System.Action<IInputObserver> call)
        {
            // Calls run over a copy so observers may add or remove observers mid-event; an
            // observer removed earlier in the same event is skipped.
            IInputObserver[] observers = m_Observers.ToArray();
            foreach (var observer in observers)
            {
                if (!m_Observers.Contains(observer))
                {
                    continue;
                }
                call(observer);
            }
        }
    }
}
