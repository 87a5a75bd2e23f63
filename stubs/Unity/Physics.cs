// Stand-in for the Unity engine (no Unity here): colliders, sphere overlap and ray queries, layer masks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's QueryTriggerInteraction also has Ignore = 1, which leaves triggers out. This stub
    /// has only these two members.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Collide = 2,
    }

    public struct LayerMask
    {
        // Bit i set for each named layer found in the engine's layer table (unknown names add nothing).
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string wanted in layerNames)
            {
                int layer = 0;
                foreach (string name in Engine.LayerNames)
                {
                    if (name == wanted)
                    {
                        mask |= 1 << layer;
                        break;
                    }
                    layer++;
                }
            }
            return mask;
        }
    }

    /// <summary>
    /// Unity's RaycastHit also carries point, normal and distance. This stub records only the
    /// collider hit, and its transform.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>
        /// Unity lets Physics.gravity be set. Here it is read-only and fixed at Unity's default
        /// value.
        /// </summary>
        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

        // Enabled colliders on active scene objects that can take part in a query.
        private static IEnumerable<Collider> Candidates(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// The queryTriggerInteraction argument is ignored, and trigger colliders always count. In
        /// Unity, Collide includes them, and UseGlobal follows Physics.queriesHitTriggers, which is
        /// on by default, so the results match only while that setting stays on.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
            {
                if (c.MeetsSphere(position, radius))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // The nearest collider the ray enters within maxDistance (colliders around the origin are not hit).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = -1)
        {
            // In Unity, the default mask for Raycast is Physics.DefaultRaycastLayers, which leaves
            // out the Ignore Raycast layer. Here the default of -1 lets every layer through,
            // including that one.
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Candidates(layerMask))
            {
                if (c.RayDistance(ray, out float t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return found;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float t = len2 < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            return a + ab * t;
        }

        // Distance along the ray to where it enters the sphere; false if missed or the origin is inside.
        internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float t)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - radius * radius;
            float h = b * b - c;
            t = h >= 0f ? -b - (float)Math.Sqrt(h) : -1f;
            return c > 0f && t >= 0f;
        }
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        public Vector3 center;

        // World bounds of the shape.
        public abstract Bounds bounds { get; }

        internal abstract bool MeetsSphere(Vector3 position, float radius);
        internal abstract bool RayDistance(Ray ray, out float distance);

        protected float ScaledRadius(float r)
        {
            Vector3 s = transform.lossyScale;
            return r * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                float r = ScaledRadius(radius);
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }

        internal override bool MeetsSphere(Vector3 position, float r)
        {
            float sum = ScaledRadius(radius) + r;
            return (transform.TransformPoint(center) - position).sqrMagnitude <= sum * sum;
        }

        internal override bool RayDistance(Ray ray, out float distance) =>
            Physics.RaySphere(ray, transform.TransformPoint(center), ScaledRadius(radius), out distance);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        // World end points of the inner segment, and the world radius.
        private void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            // Unity's CapsuleCollider has a direction property that picks the X, Y or Z axis. This
            // stub always uses Y, which is Unity's default.
            Vector3 axis = Vector3.up;
            float half = Math.Max(0f, height * 0.5f - radius);
            a = transform.TransformPoint(center - axis * half);
            b = transform.TransformPoint(center + axis * half);
            r = ScaledRadius(radius);
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                Vector3 min = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - Vector3.one * r;
                Vector3 max = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + Vector3.one * r;
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal override bool MeetsSphere(Vector3 position, float sphereRadius)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            float sum = r + sphereRadius;
            return (Physics.ClosestOnSegment(a, b, position) - position).sqrMagnitude <= sum * sum;
        }

        // The capsule is the union of a cylinder and two end spheres: the nearest entry of the three.
        internal override bool RayDistance(Ray ray, out float distance)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            if ((Physics.ClosestOnSegment(a, b, ray.origin) - ray.origin).sqrMagnitude < r * r)
            {
                distance = 0f;
                return false;
            }
            float best = float.PositiveInfinity;
            if (Physics.RaySphere(ray, a, r, out float t))
            {
                best = t;
            }
            if (Physics.RaySphere(ray, b, r, out t) && t < best)
            {
                best = t;
            }
            Vector3 ba = b - a, oa = ray.origin - a, rd = ray.direction;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, rd), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            if (baba > 1e-12f && qa > 1e-12f)
            {
                float qb = baba * Vector3.Dot(rd, oa) - baoa * bard;
                float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
                float h = qb * qb - qa * qc;
                if (h >= 0f)
                {
                    t = (-qb - (float)Math.Sqrt(h)) / qa;
                    float along = baoa + t * bard;
                    if (t >= 0f && along > 0f && along < baba && t < best)
                    {
                        best = t;
                    }
                }
            }
            distance = best;
            return !float.IsPositiveInfinity(best);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        // The world AABB of the eight transformed corners.
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f,
                        new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                    Vector3 p = transform.TransformPoint(corner);
                    min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                    max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal override bool MeetsSphere(Vector3 position, float radius)
        {
            // Unity tests the oriented box itself. This stub tests the world-aligned bounds of the
            // transformed corners, so a rotated box is treated as larger and can report overlaps
            // and ray hits that Unity would miss.
            Bounds box = bounds;
            Vector3 min = box.min, max = box.max;
            Vector3 closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x),
                Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
            return (closest - position).sqrMagnitude <= radius * radius;
        }

        // Slab test against the world AABB.
        internal override bool RayDistance(Ray ray, out float distance)
        {
            Bounds box = bounds;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { box.min.x, box.min.y, box.min.z };
            float[] hi = { box.max.x, box.max.y, box.max.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin >= 0f && tMin <= tMax;
        }
    }
}
