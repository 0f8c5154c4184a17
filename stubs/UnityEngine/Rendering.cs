// Stands in for part of the Unity engine: Camera (fixed orthographic mapping), Screen, Canvas, CanvasGroup, 2D box colliders and raycasts, RectTransformUtility, SpriteRenderer, Sprite, Animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float PixelsPerUnit = 100f;

        // The latest live camera on an object named "Main Camera" (a mode's own camera comes and goes with it), else a new one.
        public static Camera main
        {
            get
            {
                var objects = EngineLoop.s_Objects.ToArray();
                for (int i = objects.Length - 1; i >= 0; i--)
                {
                    var go = objects[i];
                    if (!go.m_Destroyed && go.name == "Main Camera" && go.activeInHierarchy)
                    {
                        var c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                        {
                            return c;
                        }
                    }
                }
                var g = new GameObject("Main Camera");
                g.transform.position = new Vector3(0f, 0f, -10f);
                return g.AddComponent<Camera>();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) * PixelsPerUnit + Screen.width / 2f, (position.y - c.y) * PixelsPerUnit + Screen.height / 2f, position.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) / PixelsPerUnit, c.y + (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        Camera m_WorldCamera;

        // Unset: the camera of the nearest Canvas above that has one.
        public Camera worldCamera
        {
            get
            {
                for (var t = transform; t is not null; t = t.m_Parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.m_WorldCamera != null)
                    {
                        return c.m_WorldCamera;
                    }
                }
                return null;
            }
            set => m_WorldCamera = value;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Collider2D : Behaviour
    {
        // A box of 1 x 1 units times lossyScale, centred on the transform.
        internal bool Contains(Vector2 point)
        {
            Vector2 s = transform.lossyScale, c = transform.position;
            return Math.Abs(point.x - c.x) <= Math.Abs(s.x) / 2f && Math.Abs(point.y - c.y) <= Math.Abs(s.y) / 2f;
        }
    }

    public class BoxCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        // A point test at origin: the last-created enabled collider on an active object that contains it.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            foreach (var go in EngineLoop.s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.m_Components)
                {
                    if (c is Collider2D col && !col.m_Destroyed && col.enabled && (best is null || col.m_Id > best.m_Id) && col.Contains(origin))
                    {
                        best = col;
                    }
                }
            }
            return new RaycastHit2D { collider = best };
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var w = (cam != null ? cam : Camera.main).ScreenToWorldPoint(screenPoint);
            localPoint = Transform.Div(w - rect.position, rect.lossyScale);
            return true;
        }

        // The rect is centred on its position (pivot 0.5, 0.5).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local);
            return Math.Abs(local.x) <= rect.sizeDelta.x / 2f && Math.Abs(local.y) <= rect.sizeDelta.y / 2f;
        }
    }

    public class Renderer : Component
    {
        bool m_Disabled;

        public bool enabled { get => !m_Disabled; set => m_Disabled = !value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Sprite : Object
    {
        static readonly Dictionary<string, Sprite> s_Placeholders = new Dictionary<string, Sprite>();

        // A blank sprite with that name; the same instance for the same name.
        public static Sprite Placeholder(string name)
        {
            name = name ?? "";
            lock (s_Placeholders)
            {
                if (!s_Placeholders.TryGetValue(name, out var s) || s.m_Destroyed)
                {
                    s_Placeholders[name] = s = new Sprite { name = name };
                }
                return s;
            }
        }
    }

    // Nothing is drawn, so playing changes nothing.
    public sealed class Animation : Behaviour
    {
        public bool Play() => true;
        public void Stop() { }
    }
}
