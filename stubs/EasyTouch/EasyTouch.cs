// Stand-in for the EasyTouch plug-in (HedgehogTeam.EasyTouch): gestures raised by the host through RaiseTouch/RaiseDrag.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public Vector2 startPosition;
        public Vector2 deltaPosition;
        public bool isOverGui;

        public bool IsOverUIElement()
        {
            return false;
        }
    }

    public class EasyTouch : MonoBehaviour
    {
        public delegate void TouchStartHandler(Gesture gesture);
        public delegate void TouchDownHandler(Gesture gesture);
        public delegate void TouchUpHandler(Gesture gesture);
        public delegate void SwipeHandler(Gesture gesture);
        public delegate void DragHandler(Gesture gesture);
        public delegate void LongTapHandler(Gesture gesture);

        public static event TouchStartHandler On_TouchStart;
        public static event TouchDownHandler On_TouchDown;
        public static event TouchUpHandler On_TouchUp;
        public static event SwipeHandler On_Swipe;
        public static event DragHandler On_Drag;
        public static event LongTapHandler On_LongTap;

        static Gesture Make(Vector2 start, Vector2 pos)
        {
            return new Gesture { startPosition = start, position = pos, deltaPosition = pos - start };
        }

        public static void RaiseTouch(Vector2 screenPos)
        {
            On_TouchStart?.Invoke(Make(screenPos, screenPos));
            On_TouchDown?.Invoke(Make(screenPos, screenPos));
            On_TouchUp?.Invoke(Make(screenPos, screenPos));
        }

        public static void RaiseDrag(Vector2 from, Vector2 to)
        {
            On_TouchStart?.Invoke(Make(from, from));
            On_TouchDown?.Invoke(Make(from, from));
            On_Drag?.Invoke(Make(from, to));
            On_Swipe?.Invoke(Make(from, to));
            On_TouchUp?.Invoke(Make(from, to));
        }
    }
}
