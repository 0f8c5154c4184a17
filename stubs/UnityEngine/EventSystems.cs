// Stands in for part of the Unity engine: UnityEngine.EventSystems handler interfaces, PointerEventData, UIBehaviour, and
// what the EventSystem's raycasters find under a screen point (no EventSystem type: the host delivers the events).
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public static class EventSystemRaycast
    {
        // As the GraphicRaycaster: the top-most (last drawn) active, enabled raycast-target Graphic of a root canvas
        // whose rect holds the point, through the canvas camera; null when there is none.
        public static GameObject UI(Vector2 screenPoint)
        {
            GameObject top = null;
            foreach (var go in EngineLoop.s_Objects.ToArray())
            {
                var canvas = go.GetComponent<Canvas>();
                if (canvas == null || !go.activeInHierarchy)
                {
                    continue;
                }
                var parent = go.transform.m_Parent;
                while (parent is not null && parent.GetComponent<Canvas>() == null)
                {
                    parent = parent.m_Parent;
                }
                if (parent is null)
                {
                    top = Top(go.transform, screenPoint, canvas.worldCamera) ?? top;
                }
            }
            return top;
        }

        // The UI first, else the 2D collider under the point on the main camera (Physics2DRaycaster); null when neither.
        public static GameObject Top(Vector2 screenPoint)
        {
            var ui = UI(screenPoint);
            if (ui != null)
            {
                return ui;
            }
            var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(screenPoint), Vector2.zero);
            return hit.collider != null ? hit.collider.gameObject : null;
        }

        // Children are drawn after (over) their parent, later siblings over earlier ones.
        static GameObject Top(Transform t, Vector2 screenPoint, Camera cam)
        {
            var g = t.GetComponent<Graphic>();
            GameObject top = g != null && g.enabled && g.raycastTarget && t is RectTransform rect && RectTransformUtility.RectangleContainsScreenPoint(rect, screenPoint, cam) ? t.gameObject : null;
            for (int i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i);
                top = child.gameObject.activeSelf ? Top(child, screenPoint, cam) ?? top : top;
            }
            return top;
        }
    }
}
