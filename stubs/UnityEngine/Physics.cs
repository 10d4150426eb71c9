// Stand-in for UnityEngine's physics (not Unity's code): no simulation. Raycast and
// CapsuleCastAll test enabled BoxColliders of active scene objects (their bounds in world space,
// axis-aligned) filtered by layer mask, nearest first. Layers: Unity's built-ins plus the game's
// own (Car = 10, NpcCar = 14, Terrain = 8, MarkPoint = 9).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The box's eight corners in world space, enclosed in an axis-aligned box.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(c);
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        /// <summary>No simulation: a force or torque has no effect.</summary>
        public void AddForce(Vector3 force) { }
        public void AddTorque(Vector3 torque) { }
        /// <summary>
        /// Moves the transform at once, whereas Unity's MovePosition applies the move at the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collision { }

    public class Collider2D : Behaviour { }

    public class Collision2D { }

    public struct LayerMask
    {
        static readonly string[] _names = new string[32];
        static LayerMask()
        {
            _names[0] = "Default"; _names[1] = "TransparentFX"; _names[2] = "Ignore Raycast";
            _names[4] = "Water"; _names[5] = "UI";
            _names[8] = "Terrain"; _names[9] = "MarkPoint"; _names[10] = "Car"; _names[14] = "NpcCar";
        }
        public static int NameToLayer(string layerName) { return Array.IndexOf(_names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(new[] { origin }, direction, maxDistance, layerMask, 0);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        /// <summary>Sweeps the capsule point1-point2 (radius) along direction; every collider it meets.</summary>
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3[] origins = new Vector3[9];
            for (int i = 0; i < origins.Length; i++) origins[i] = Vector3.Lerp(point1, point2, i / 8f);
            return Cast(origins, direction, maxDistance, layerMask, radius).ToArray();
        }

        static List<RaycastHit> Cast(Vector3[] origins, Vector3 direction, float maxDistance, int layerMask, float radius)
        {
            Vector3 dir = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in Engine.Colliders())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Bounds b = box.bounds;
                // The capsule is approximated by nine rays against each box grown by the radius on
                // every axis, so its ends are square where Unity's are rounded.
                b.extents += Vector3.one * radius;
                float best = float.MaxValue;
                Vector3 bestPoint = Vector3.zero;
                foreach (Vector3 o in origins)
                {
                    float t;
                    if (Slab(o, dir, b, out t) && t <= maxDistance && t < best) { best = t; bestPoint = o + dir * t; }
                }
                if (best == float.MaxValue) continue;
                // The normal is the reversed cast direction, not the face's surface normal that
                // Unity reports; point is where the ray entered the enlarged box.
                hits.Add(new RaycastHit { collider = box, distance = best, point = bestPoint, normal = -dir });
            }
            hits.Sort((a, c) => a.distance.CompareTo(c.distance));
            return hits;
        }

        /// <summary>Ray against an axis-aligned box; a ray starting inside hits at 0.</summary>
        static bool Slab(Vector3 o, Vector3 d, Bounds b, out float t)
        {
            float tmin = float.MinValue, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // Unity's Raycast skips a collider that contains the ray's origin; here that box is
            // hit at distance 0.
            t = Math.Max(tmin, 0);
            return tmax >= tmin && tmax >= 0;
        }
    }
}
