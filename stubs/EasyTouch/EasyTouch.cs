// Stand-in for the EasyTouch plug-in (HedgehogTeam.EasyTouch): taps raised by the host through RaiseTouch; a touch is
// over the GUI when a raycast-target UI Graphic covers its point, as EasyTouch's UI detection finds over Unity's UI.
using UnityEngine;
using UnityEngine.EventSystems;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 startPosition;
        public bool isOverGui;

        // The UI raycast RaiseTouch made for this touch.
        public bool IsOverUIElement()
        {
            return isOverGui;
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

        // A tap: TouchStart, TouchDown and TouchUp at one screen point.
        public static void RaiseTouch(Vector2 screenPos)
        {
            bool overGui = EventSystemRaycast.UI(screenPos) != null;
            On_TouchStart?.Invoke(new Gesture { startPosition = screenPos, isOverGui = overGui });
            On_TouchDown?.Invoke(new Gesture { startPosition = screenPos, isOverGui = overGui });
            On_TouchUp?.Invoke(new Gesture { startPosition = screenPos, isOverGui = overGui });
        }
    }
}
