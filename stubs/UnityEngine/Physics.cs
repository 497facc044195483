// Stand-in for the Unity engine (UnityEngine): colliders, rays and triggers over world-space boxes; no rigid-body solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each collider adds itself to a static list. Step drops destroyed colliders and moves roots
    /// that own wheel colliders by a simple drive rule. It then tests every pair of live world
    /// boxes and sends enter and exit messages for pairs whose overlap changed since the previous
    /// step. Raycast and CheckSphere first reject colliders by bounding sphere, then test the
    /// oriented box exactly.
    /// </summary>
    public class Collider : Component
    {
        public Collider() { Physics.all.Add(this); }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual void Shape(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

        // The world box; its axes are left unset when only its centre and bounding radius are wanted.
        internal Box WorldBox(bool oriented = true)
        {
            Shape(out Vector3 c, out Vector3 s);
            Transform t = transform;
            Vector3 h = Vector3.Scale(s, t.lossyScale) * 0.5f;
            var b = new Box { C = t.TransformPoint(c), H = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)) };
            b.R = b.H.magnitude;
            if (oriented) b.Orient(t.rotation);
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override void Shape(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        [NonSerialized] internal float spin, rpmValue;
        public float rpm => rpmValue;
        /// <summary>
        /// The wheel is treated as a cube with sides of twice the radius and overlaps like any
        /// other box, unlike Unity's raycast-based wheel.
        /// </summary>
        internal override void Shape(out Vector3 c, out Vector3 s) { c = Vector3.zero; s = Vector3.one * (2f * radius); }
        /// <summary>
        /// Empty here, whereas Unity uses these values to set how many sub-steps its vehicle wheels
        /// simulate.
        /// </summary>
        public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(spin, steerAngle, 0f);
        }
    }

    /// <summary>
    /// Holds only the other collider, unlike Unity's Collision, which also gives contact points and
    /// relative velocity.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public float distance { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    // An oriented box: centre, unit axes, half extents along them, and the radius of its bounding sphere.
    internal struct Box
    {
        public Vector3 C, X, Y, Z, H;
        public float R;
        public void Orient(Quaternion q) { X = q * Vector3.right; Y = q * Vector3.up; Z = q * Vector3.forward; }
        public Vector3 Axis(int i) => i == 0 ? X : i == 1 ? Y : Z;
        public float Half(int i) => i == 0 ? H.x : i == 1 ? H.y : H.z;
        public float Extent(Vector3 l) => H.x * Math.Abs(Vector3.Dot(X, l)) + H.y * Math.Abs(Vector3.Dot(Y, l)) + H.z * Math.Abs(Vector3.Dot(Z, l));
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        const float Mass = 1500f, MaxSpeed = 30f, MaxBrake = 10f, Wheelbase = 4f;
        static readonly Dictionary<(int, int), (Collider a, Collider b, bool trigger)> pairs = new Dictionary<(int, int), (Collider, Collider, bool)>();
        static readonly Dictionary<int, float> speeds = new Dictionary<int, float>();
        internal static readonly List<Collider> all = new List<Collider>();

        static Physics() { Engine.Resetting += () => { pairs.Clear(); speeds.Clear(); all.Clear(); }; }

        // Every collider made registers itself; only enabled ones on GameObjects active in a loaded scene take part.
        static bool Takes(Collider c, int layerMask) =>
            c && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.gameObject.activeInHierarchy;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in all)
            {
                if (!Takes(c, layerMask)) continue;
                Box b = c.WorldBox(false);
                Vector3 p = b.C - origin;
                float along = Vector3.Dot(p, d);
                if ((p - d * along).sqrMagnitude > b.R * b.R || along + b.R < 0f || along - b.R > best) continue;
                b.Orient(c.transform.rotation);
                if (RayBox(b, origin, d, out float t, out Vector3 n) && t <= best)
                {
                    best = t; found = true;
                    hitInfo = new RaycastHit { distance = t, point = origin + d * t, normal = n, collider = c };
                }
            }
            return found;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in all)
            {
                if (!Takes(c, layerMask)) continue;
                Box b = c.WorldBox(false);
                Vector3 p = position - b.C;
                if (p.magnitude > b.R + radius) continue;
                b.Orient(c.transform.rotation);
                float dist = 0f;
                for (int i = 0; i < 3; i++)
                {
                    float e = Math.Abs(Vector3.Dot(b.Axis(i), p)) - b.Half(i);
                    if (e > 0f) dist += e * e;
                }
                if (dist <= radius * radius) return true;
            }
            return false;
        }

        // Slab test in the box's frame; a ray starting inside a box does not hit it, as in Unity.
        static bool RayBox(Box b, Vector3 o, Vector3 d, out float tHit, out Vector3 normal)
        {
            Vector3 p = o - b.C;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            tHit = 0f; normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = b.Axis(i);
                float e = Vector3.Dot(a, p), f = Vector3.Dot(a, d), h = b.Half(i);
                if (Math.Abs(f) < 1e-9f) { if (Math.Abs(e) > h) return false; continue; }
                float t1 = (-h - e) / f, t2 = (h - e) / f;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; normal = f > 0f ? -a : a; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            tHit = tmin;
            return true;
        }

        // Separating-axis test of two oriented boxes; touching counts as overlapping.
        static bool Overlap(Box a, Box b)
        {
            Vector3 d = b.C - a.C;
            if (d.sqrMagnitude > (a.R + b.R) * (a.R + b.R)) return false;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
                if (l.sqrMagnitude < 1e-6f) continue;
                if (Math.Abs(Vector3.Dot(d, l)) > a.Extent(l) + b.Extent(l)) return false;
            }
            return true;
        }

        // The project's layer collision matrix: pairs of layers whose colliders pass through each other.
        static readonly bool[,] ignored = new bool[32, 32];
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) => ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            all.RemoveAll(c => !c);
            List<Collider> live = all.FindAll(c => Takes(c, ~0));
            Drive(live, dt);
            var boxes = new Box[live.Count];
            for (int i = 0; i < live.Count; i++) boxes[i] = live[i].WorldBox();
            var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (ignored[a.gameObject.layer, b.gameObject.layer] || !Overlap(boxes[i], boxes[j])) continue;
                    // Unlike Unity, no Rigidbody is needed: any overlapping pair of live colliders
                    // produces enter messages.
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && a.transform.root == b.transform.root) continue; // parts of one body do not collide
                    if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                    now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b, trigger);
                }
            // Only enter messages and trigger exits are sent; unlike Unity, there is no
            // OnCollisionStay, OnCollisionExit or OnTriggerStay.
            foreach (var kv in now)
            {
                if (pairs.ContainsKey(kv.Key)) continue;
                var (a, b, trigger) = kv.Value;
                if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                else { Send(a, "OnCollisionEnter", new Collision(b)); Send(b, "OnCollisionEnter", new Collision(a)); }
            }
            foreach (var kv in pairs)
            {
                // As in Unity, a collider disabled, deactivated or destroyed inside a trigger sends no exit.
                if (now.ContainsKey(kv.Key) || !kv.Value.trigger || !Takes(kv.Value.a, ~0) || !Takes(kv.Value.b, ~0)) continue;
                Send(kv.Value.a, "OnTriggerExit", kv.Value.b);
                Send(kv.Value.b, "OnTriggerExit", kv.Value.a);
            }
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
        }

        // Sends to the collider's GameObject and, if different, to its root's (where Unity's Rigidbody would be).
        static void Send(Collider self, string message, object arg)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            GameObject go = self.gameObject, root = self.transform.root.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (root != go && root != null && root.activeInHierarchy) root.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Plain vehicle rule per root with wheels: torque accelerates, brakes and drag slow, the mean steer turns it (bicycle model).
        static void Drive(List<Collider> live, float dt)
        {
            var cars = new Dictionary<Transform, List<WheelCollider>>();
            foreach (Collider c in live)
                if (c is WheelCollider w)
                {
                    Transform root = w.transform.root;
                    if (!cars.TryGetValue(root, out List<WheelCollider> list)) cars[root] = list = new List<WheelCollider>();
                    list.Add(w);
                }
            var next = new Dictionary<int, float>();
            foreach (var kv in cars)
            {
                float force = 0f, brake = 0f, steer = 0f;
                int steering = 0;
                foreach (WheelCollider w in kv.Value)
                {
                    float r = Math.Max(w.radius, 0.05f);
                    force += w.motorTorque / r;
                    brake += Math.Abs(w.brakeTorque) / r;
                    if (w.steerAngle != 0f) { steer += w.steerAngle; steering++; }
                }
                Transform car = kv.Key;
                speeds.TryGetValue(car.GetInstanceID(), out float v);
                v += (force / Mass - Math.Min(brake / Mass, MaxBrake) - 0.3f - 0.02f * v) * dt;
                // Speed never drops below zero, so negative motor torque never reverses the car as
                // it would in Unity, and the mass is a fixed constant rather than a Rigidbody's
                // mass.
                v = Mathf.Clamp(v, 0f, MaxSpeed);
                next[car.GetInstanceID()] = v;
                if (v > 0f)
                {
                    car.position += car.forward * (v * dt);
                    if (steering > 0)
                    {
                        float yaw = v * (float)Math.Tan(steer / steering * Mathf.Deg2Rad) / Wheelbase * Mathf.Rad2Deg * dt;
                        car.rotation = Quaternion.AngleAxis(yaw, car.up) * car.rotation;
                    }
                }
                foreach (WheelCollider w in kv.Value)
                {
                    w.rpmValue = v / (2f * Mathf.PI * Math.Max(w.radius, 0.05f)) * 60f;
                    w.spin = (w.spin + w.rpm * 6f * dt) % 360f;
                }
            }
            speeds.Clear();
            foreach (var kv in next) speeds[kv.Key] = kv.Value;
        }
    }
}
