// Stand-in for the game engine: ray and sphere casts against the world boxes of enabled colliders on
// the mask's layers (a ray that starts inside a box does not hit it), and the bodies' fixed step.
using System;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Cast(origin, direction, out hit, maxDistance, layerMask, 0);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, out hit, maxDistance, layerMask, 0);
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Cast(ray.origin, ray.direction, out hit, maxDistance, layerMask, radius);
        }

        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int mask, float grow)
        {
            hit = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider col in EngineHost.colliders)
            {
                if (!col.solid || (mask & (1 << col.gameObject.layer)) == 0) continue;
                Vector3 min, max;
                col.WorldBox(out min, out max);
                // Widening the box by the radius on every axis sweeps a cube, not a sphere. A cast
                // passing near a box's edge or corner can therefore hit where Unity's sphere cast
                // would miss.
                min -= Vector3.one * grow;
                max += Vector3.one * grow;
                float tEnter = float.MinValue, tExit = float.MaxValue;
                int axis = -1;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    if (Math.Abs(dir[a]) < 1e-9f)
                    {
                        if (origin[a] < min[a] || origin[a] > max[a]) miss = true;
                        continue;
                    }
                    float t1 = (min[a] - origin[a]) / dir[a], t2 = (max[a] - origin[a]) / dir[a];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tEnter) { tEnter = t1; axis = a; }
                    if (t2 < tExit) tExit = t2;
                    if (tEnter > tExit) miss = true;
                }
                if (miss || axis < 0 || tEnter < 0 || tEnter > best) continue;
                best = tEnter;
                found = true;
                Vector3 n = Vector3.zero;
                n[axis] = dir[axis] > 0 ? -1 : 1;
                hit = new RaycastHit { point = origin + dir * tEnter, normal = n, distance = tEnter, collider = col };
            }
            return found;
        }

        static bool Own(Component self, Collider other)
        {
            for (Transform t = other.transform; !ReferenceEquals(t, null); t = t.m_Parent)
                if (ReferenceEquals(t, self.transform)) return true;
            return false;
        }

        // How far a box may move along one axis before it meets a box collider.
        internal static float Sweep(Component self, Vector3 min, Vector3 max, int a, float d)
        {
            const float eps = 1e-4f;
            float allowed = d;
            foreach (Collider c in EngineHost.colliders)
            {
                BoxCollider b = c as BoxCollider;
                if (b == null || !b.solid || Own(self, b)) continue;
                Vector3 bmin, bmax;
                b.WorldBox(out bmin, out bmax);
                bool apart = false;
                for (int o = 0; o < 3; o++)
                    if (o != a && (max[o] <= bmin[o] + eps || min[o] >= bmax[o] - eps)) apart = true;
                if (apart) continue;
                if (d > 0 && bmin[a] >= max[a] - eps) allowed = Math.Min(allowed, Math.Max(0, bmin[a] - max[a]));
                if (d < 0 && bmax[a] <= min[a] + eps) allowed = Math.Max(allowed, Math.Min(0, bmax[a] - min[a]));
            }
            return allowed;
        }

        internal static Collider Overlap(Component self, Vector3 min, Vector3 max)
        {
            foreach (Collider c in EngineHost.colliders)
            {
                BoxCollider b = c as BoxCollider;
                if (b == null || !b.solid || Own(self, b)) continue;
                Vector3 bmin, bmax;
                b.WorldBox(out bmin, out bmax);
                if (min.x <= bmax.x && max.x >= bmin.x && min.y <= bmax.y && max.y >= bmin.y && min.z <= bmax.z && max.z >= bmin.z) return b;
            }
            return null;
        }

        internal static void Step(float dt)
        {
            foreach (Component c in EngineHost.components.ToArray())
            {
                Rigidbody rb = c as Rigidbody;
                if (rb != null && rb.live) rb.Step(dt);
            }
        }
    }
}
