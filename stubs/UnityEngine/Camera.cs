// Stand-in for Unity's engine (headless): Camera (screen/world conversion), Canvas, RectTransformUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Cameras = new List<Camera>();

        /// <summary>
        /// A new camera is orthographic in this stub, whereas a camera component newly added in
        /// Unity uses perspective projection.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        float m_Aspect = -1f;

        /// <summary>Screen.width / Screen.height unless set.</summary>
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>The first enabled active camera tagged "MainCamera"; if none is tagged, the first enabled active camera.</summary>
        public static Camera main
        {
            get
            {
                Camera any = null;
                foreach (Camera c in s_Cameras)
                {
                    if (c.m_Destroyed || !c.isActiveAndEnabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    any ??= c;
                }
                // Unity returns null when no enabled camera carries the MainCamera tag, so it
                // never gives back an untagged camera as this fallback does.
                return any;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Transform t = transform;
            Vector3 rel = Quaternion.Inverse(t.rotation) * (world - t.position);
            float h = ViewHeight(rel.z);
            return new Vector3(rel.x / (h * aspect) + 0.5f, rel.y / h + 0.5f, rel.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Transform t = transform;
            float h = ViewHeight(viewport.z);
            var rel = new Vector3((viewport.x - 0.5f) * h * aspect, (viewport.y - 0.5f) * h, viewport.z);
            return t.position + t.rotation * rel;
        }

        float ViewHeight(float depth) =>
            orthographic ? 2f * orthographicSize : Math.Max(1e-6f, 2f * depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f));

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen) =>
            ViewportToWorldPoint(new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z));
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point on the plane of <paramref name="rect"/>, in its local space. Without a camera screen
        /// pixels are taken as world units (an overlay canvas).
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            if (cam == null) world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            else
            {
                float depth = (Quaternion.Inverse(cam.transform.rotation) * (rect.position - cam.transform.position)).z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            // This stub always reports success, while Unity returns false when the screen ray does
            // not meet the rectangle's plane.
            return true;
        }
    }
}
