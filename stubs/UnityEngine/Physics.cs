// Stand-in for Unity's physics (Collider, BoxCollider, Rigidbody, Collision, Physics queries): box colliders only,
// as world-space boxes (center and size scaled with the object, rotation ignored); colliders on one Rigidbody never
// meet. Each step pushes rigidbodies out of the solid boxes without a body that they were moved into, moves them with
// gravity until they meet a solid box, slows those resting on one by friction, and sends the trigger and collision
// messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin;
        public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public class Collision
    {
        public Collider collider;
        /// <summary>
        /// Here gameObject and transform are always those of the collider that was hit; Unity gives
        /// the rigidbody's object when that collider has an attached rigidbody.
        /// </summary>
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;

        internal Vector3 Min => transform.TransformPoint(center) - Half;
        internal Vector3 Max => transform.TransformPoint(center) + Half;
        Vector3 Half {
            get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2; }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Contact = 0.01f;
        static HashSet<(BoxCollider, BoxCollider)> triggerPairs = new HashSet<(BoxCollider, BoxCollider)>();

        internal static void Reset() { triggerPairs.Clear(); }

        static List<BoxCollider> Boxes() {
            var boxes = new List<BoxCollider>();
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is BoxCollider b && b.enabled) boxes.Add(b);
            return boxes;
        }

        static bool Overlap(BoxCollider a, BoxCollider b, float margin) => Overlap(a.Min, a.Max, b.Min, b.Max, margin);

        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax, float margin) {
            for (int i = 0; i < 3; i++)
                if (amin[i] >= bmax[i] + margin || bmin[i] >= amax[i] + margin) return false;
            return true;
        }

        internal static void Simulate(float dt) {
            List<BoxCollider> boxes = Boxes();
            foreach (BoxCollider box in boxes.ToArray()) {
                Rigidbody rb = box.attachedRigidbody;
                if (rb != null && box.gameObject == rb.gameObject && !box.isTrigger) Move(rb, box, boxes, dt);
            }
            // Each box's world bounds and body, once for the step's contacts.
            int n = boxes.Count;
            var min = new Vector3[n];
            var max = new Vector3[n];
            var body = new Rigidbody[n];
            for (int i = 0; i < n; i++) {
                min[i] = boxes[i].Min;
                max[i] = boxes[i].Max;
                body[i] = boxes[i].attachedRigidbody;
            }
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++) {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (ReferenceEquals(body[i], body[j])) continue;
                    if (a.isTrigger || b.isTrigger) {
                        if (Overlap(min[i], max[i], min[j], max[j], -Contact)) now.Add((a, b));
                    } else if (Overlap(min[i], max[i], min[j], max[j], Contact)) {
                        // Only OnCollisionStay is sent, and for any two touching solid boxes on
                        // different bodies, even with no rigidbody; Unity also sends
                        // OnCollisionEnter and OnCollisionExit, and only when one of the pair has
                        // a non-kinematic rigidbody.
                        Tell(a, "OnCollisionStay", new Collision { collider = b });
                        Tell(b, "OnCollisionStay", new Collision { collider = a });
                    }
                }
            foreach (var p in now)
                if (!triggerPairs.Contains(p) && p.Item1 && p.Item2) {
                    // Trigger messages here need no rigidbody on either side and there is no
                    // OnTriggerStay; Unity sends trigger events only when one of the pair has a
                    // rigidbody, and it also sends OnTriggerStay.
                    Tell(p.Item1, "OnTriggerEnter", p.Item2);
                    Tell(p.Item2, "OnTriggerEnter", p.Item1);
                }
            foreach (var p in triggerPairs)
                if (!now.Contains(p) && Alive(p.Item1) && Alive(p.Item2)) {
                    Tell(p.Item1, "OnTriggerExit", p.Item2);
                    Tell(p.Item2, "OnTriggerExit", p.Item1);
                }
            triggerPairs = now;
        }

        static bool Alive(BoxCollider c) => c && c.enabled && c.gameObject.activeInHierarchy;

        // A message goes to the collider's object and to its rigidbody's object.
        static void Tell(Collider c, string message, object arg) {
            Engine.SendToObject(c.gameObject, message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) Engine.SendToObject(rb.gameObject, message, arg);
        }

        // Moves the body axis by axis; a solid box that it comes into stops it on that axis.
        static void Move(Rigidbody rb, BoxCollider body, List<BoxCollider> boxes, float dt) {
            if (rb.isKinematic || !rb.gameObject.activeInHierarchy) return;
            // A body moved into a solid box that has no body of its own (by its transform) is pushed out of it on the
            // axis it is least deep in, as Unity's physics does.
            foreach (BoxCollider other in boxes) {
                if (other.isTrigger || other.attachedRigidbody != null || !Overlap(body, other, -Contact)) continue;
                Vector3 min = body.Min, max = body.Max, omin = other.Min, omax = other.Max, push = Vector3.zero;
                int axis = Shallowest(min, max, omin, omax);
                if (((int)rb.constraints & (2 << axis)) != 0) continue;
                push[axis] = max[axis] - omin[axis] < omax[axis] - min[axis] ? omin[axis] - max[axis] : omax[axis] - min[axis];
                rb.transform.position += push;
            }
            if (rb.useGravity) rb.velocity += gravity * dt;
            Vector3 v = rb.velocity;
            for (int axis = 0; axis < 3; axis++) {
                if (((int)rb.constraints & (2 << axis)) != 0) { v[axis] = 0; continue; }
                float delta = v[axis] * dt;
                if (delta == 0) continue;
                Vector3 min = body.Min, max = body.Max;
                foreach (BoxCollider other in boxes) {
                    if (other.isTrigger || other.attachedRigidbody == rb) continue;
                    Vector3 omin = other.Min, omax = other.Max;
                    if (Overlap(body, other, -Contact)) {
                        // A body sunk into a box (a turned one can be) is held on the side it is least deep in, as
                        // Unity pushes it out that way.
                        if (Shallowest(min, max, omin, omax) == axis && delta * (omin[axis] + omax[axis] - min[axis] - max[axis]) > 0) { delta = 0; v[axis] = 0; }
                        continue;
                    }
                    bool across = true;
                    for (int i = 0; i < 3; i++)
                        if (i != axis && (min[i] >= omax[i] || omin[i] >= max[i])) across = false;
                    if (!across) continue;
                    if (delta > 0 && max[axis] <= omin[axis] + Contact && max[axis] + delta > omin[axis]) { delta = omin[axis] - max[axis]; v[axis] = 0; }
                    if (delta < 0 && min[axis] >= omax[axis] - Contact && min[axis] + delta < omax[axis]) { delta = omax[axis] - min[axis]; v[axis] = 0; }
                }
                Vector3 step = Vector3.zero;
                step[axis] = delta;
                rb.transform.position += step;
            }
            // Resting on a box, it slides against Unity's default friction (0.6).
            if (v.y == 0 && rb.velocity.y < 0) {
                float speed = new Vector2(v.x, v.z).magnitude, left = Math.Max(0, speed + 0.6f * gravity.y * dt);
                if (speed > 0) { v.x *= left / speed; v.z *= left / speed; }
            }
            rb.velocity = v;
        }

        static int Shallowest(Vector3 min, Vector3 max, Vector3 omin, Vector3 omax) {
            float Depth(int i) => Math.Min(max[i] - omin[i], omax[i] - min[i]);
            int least = 0;
            for (int i = 1; i < 3; i++)
                if (Depth(i) < Depth(least)) least = i;
            return least;
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask,
                                   QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(ray, 0, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask) {
            return Cast(ray, radius, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask) {
            var hits = new List<RaycastHit>();
            var ray = new Ray(origin, direction);
            foreach (BoxCollider b in Boxes()) {
                if ((layerMask & (1 << b.gameObject.layer)) == 0) continue;
                if (Inside(origin, b.Min, b.Max, radius))
                    hits.Add(new RaycastHit { collider = b, normal = -ray.direction });
                else if (Slab(ray, b.Min, b.Max, radius, out float t, out Vector3 n) && t <= maxDistance)
                    hits.Add(new RaycastHit { collider = b, distance = t, normal = n, point = ray.origin + ray.direction * t });
            }
            return hits.ToArray();
        }

        // The nearest box on the mask's layers that the ray (or a sphere of that radius) meets; a box that holds
        // the start is skipped.
        static bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q) {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (BoxCollider b in Boxes()) {
                if ((layerMask & (1 << b.gameObject.layer)) == 0 || (b.isTrigger && q == QueryTriggerInteraction.Ignore)) continue;
                Vector3 min = b.Min, max = b.Max;
                if (Inside(ray.origin, min, max, radius)) continue;
                if (Slab(ray, min, max, radius, out float t, out Vector3 n) && t <= maxDistance && t < hit.distance)
                    hit = new RaycastHit { collider = b, distance = t, normal = n, point = ray.origin + ray.direction * t };
            }
            return hit.collider != null;
        }

        static bool Inside(Vector3 p, Vector3 min, Vector3 max, float r) {
            for (int i = 0; i < 3; i++)
                if (p[i] <= min[i] - r || p[i] >= max[i] + r) return false;
            return true;
        }

        /// <summary>
        /// A sphere is treated as the box widened by the radius on every axis, so near edges and
        /// corners a cast hits where Unity's round sphere would pass by.
        /// </summary>
        static bool Slab(Ray ray, Vector3 min, Vector3 max, float r, out float t, out Vector3 normal) {
            float enter = 0, exit = float.PositiveInfinity;
            int enterAxis = -1;
            normal = Vector3.zero;
            t = 0;
            for (int i = 0; i < 3; i++) {
                float o = ray.origin[i], d = ray.direction[i], lo = min[i] - r, hi = max[i] + r;
                if (Math.Abs(d) < 1e-8f) {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > enter) { enter = t1; enterAxis = i; }
                exit = Math.Min(exit, t2);
                if (enter > exit) return false;
            }
            if (enterAxis < 0) return false;
            normal[enterAxis] = ray.direction[enterAxis] > 0 ? -1 : 1;
            t = enter;
            return true;
        }
    }
}
