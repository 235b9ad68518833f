// Stand-in for the Unity engine's physics (not Unity's code): axis-aligned box colliders, raycasts,
// rigidbodies that fall and slide, and OnCollisionEnter messages when boxes meet.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>
        /// The box is always axis-aligned and sized by localScale alone, ignoring rotation and
        /// parent scale, unlike Unity's BoxCollider, which turns with its transform and has its own
        /// size and center.
        /// </summary>
        internal Vector3 min => transform.position - transform.localScale * 0.5f;
        internal Vector3 max => transform.position + transform.localScale * 0.5f;

        internal bool Overlaps(Collider o) =>
            min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
    }

    public class BoxCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    /// <summary>
    /// Carries only the other gameObject, unlike Unity's Collision, which also gives the collider,
    /// contact points and relative velocity.
    /// </summary>
    public class Collision
    {
        public GameObject gameObject;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public void AddForce(Vector3 force) => velocity += force / mass * Time.deltaTime;
    }

    public static class Physics
    {
        const float gravity = 9.81f, friction = 1f;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => GameObject.Active<Collider>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);

        // The nearest collider in the mask that the ray enters within maxDistance (one it starts inside is not hit).
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            Vector3 d = direction.normalized;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = Enter(origin, d, c.min, c.max);
                if (t >= 0 && t <= maxDistance && t < hit.distance) hit = new RaycastHit { collider = c, distance = t };
            }
            return hit.collider != null;
        }

        static float Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max)
        {
            float near = float.MinValue, far = float.MaxValue;
            return Slab(o.x, d.x, min.x, max.x, ref near, ref far) && Slab(o.y, d.y, min.y, max.y, ref near, ref far)
                && Slab(o.z, d.z, min.z, max.z, ref near, ref far) && near <= far && near >= 0 ? near : -1;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return true;
        }

        internal static void Step(float dt)
        {
            List<Collider> all = Colliders();
            List<Collider> moving = all.Where(c => c.GetComponent<Rigidbody>() != null).ToList();
            foreach (var c in moving)
            {
                Rigidbody body = c.GetComponent<Rigidbody>();
                Vector3 v = body.velocity;
                float half = body.transform.localScale.y * 0.5f + 0.01f;
                if (Raycast(body.transform.position, new Vector3(0, -1, 0), half, ~0))
                {
                    float keep = Math.Max(0, 1 - friction * dt);
                    v = new Vector3(v.x * keep, Math.Max(0, v.y), v.z * keep);
                }
                else v.y -= gravity * dt;
                body.velocity = v;
                body.transform.position += v * dt;
            }
            var now = new HashSet<(Collider, Collider)>();
            var index = new Dictionary<Collider, int>();
            for (int i = 0; i < moving.Count; i++) index[moving[i]] = i;
            for (int i = 0; i < moving.Count; i++)
                foreach (Collider b in all)
                {
                    Collider a = moving[i];
                    int j = index.GetValueOrDefault(b, -1);
                    if ((j >= 0 && j <= i) || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject }, SendMessageOptions.DontRequireReceiver);
                    b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject }, SendMessageOptions.DontRequireReceiver);
                }
            touching = now;
        }
    }
}
