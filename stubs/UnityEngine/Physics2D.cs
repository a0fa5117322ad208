// Stand-in for Unity's engine (headless): 2D colliders and Physics2D.Raycast as a geometric query.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        /// <summary>Whether the world point lies inside the collider.</summary>
        public abstract bool OverlapPoint(Vector2 point);

        /// <summary>Distance along a normalized ray to the collider's edge, if it is hit within maxDistance.</summary>
        internal abstract bool RayDistance(Vector2 origin, Vector2 dir, float maxDistance, out float distance);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override bool OverlapPoint(Vector2 point)
        {
            Transform t = transform;
            Vector3 local = t.InverseTransformPoint(new Vector3(point.x, point.y, t.position.z));
            return Math.Abs(local.x - offset.x) <= size.x / 2f + 1e-6f && Math.Abs(local.y - offset.y) <= size.y / 2f + 1e-6f;
        }

        internal override bool RayDistance(Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            distance = 0f;
            Transform t = transform;
            float z = t.position.z;
            Vector3 o = t.InverseTransformPoint(new Vector3(origin.x, origin.y, z));
            Vector3 d = t.InverseTransformPoint(new Vector3(origin.x + dir.x, origin.y + dir.y, z)) - o;
            float tMin = 0f, tMax = maxDistance;
            float[] oc = { o.x - offset.x, o.y - offset.y }, dc = { d.x, d.y }, half = { size.x / 2f, size.y / 2f };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(dc[i]) < 1e-9f)
                {
                    if (Math.Abs(oc[i]) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - oc[i]) / dc[i], t2 = (half[i] - oc[i]) / dc[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        Vector2 Center => transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        public override bool OverlapPoint(Vector2 point) => (point - Center).sqrMagnitude <= WorldRadius * WorldRadius + 1e-9f;

        internal override bool RayDistance(Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            distance = 0f;
            Vector2 m = origin - Center;
            float r = WorldRadius;
            float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - r * r;
            if (c > 0f && b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            distance = Math.Max(0f, -b - (float)Math.Sqrt(disc));
            return distance <= maxDistance;
        }
    }

    /// <summary>
    /// Unity's RaycastHit2D also has normal, fraction, centroid and rigidbody, and it converts to
    /// bool (true when a collider was hit), so `if (hit)` works there. This struct has none of
    /// these.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);

        /// <summary>
        /// The nearest enabled, active collider along the ray (a zero direction tests the origin point). Among equal
        /// distances the one nearest the camera (lowest z) wins, then the most recently created.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            bool point = direction.sqrMagnitude < 1e-12f;
            Collider2D best = null;
            float bestDist = 0f, bestZ = 0f;
            // Colliders are tested each call by geometry alone, from their current transforms.
            // Unity instead queries its physics world, where transforms moved since the last
            // simulation step may not yet be seen unless they are synced.
            foreach (Collider2D c in s_Colliders)
            {
                if (c.m_Destroyed || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                if (c.OverlapPoint(origin)) d = 0f;
                else if (point || !c.RayDistance(origin, dir, distance, out d)) continue;
                float z = c.transform.position.z;
                if (best == null || d < bestDist - 1e-6f || (Math.Abs(d - bestDist) <= 1e-6f && z <= bestZ))
                {
                    best = c;
                    bestDist = d;
                    bestZ = z;
                }
            }
            if (best == null) return default;
            return new RaycastHit2D { collider = best, distance = bestDist, point = origin + dir * bestDist };
        }
    }
}
