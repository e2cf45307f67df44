// Stand-in for Unity's physics (PhysX): layers, box colliders as world boxes, box and ray sweeps,
// rigid bodies that fall under gravity and come to rest on the first collider below them, fixed
// joints, and the trigger and collision messages of each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

        public static int NameToLayer(string layerName)
        {
            // A name that is not defined gets the next free layer from 8 upward and keeps it,
            // unlike Unity, which returns -1 for it; so GetMask also sets a bit for unknown names,
            // where Unity skips them.
            if (!s_Layers.TryGetValue(layerName, out int layer))
            {
                layer = Math.Max(8, s_Layers.Values.Max() + 1);
                s_Layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// Any collider other than a box is a zero-size box at the object's position here, whereas
        /// Unity gives the box around its real shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                return new Bounds(transform.TransformPoint(center), Physics.Rotated(transform.rotation, half) * 2f);
            }
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        /// <summary>
        /// angularDrag and interpolation are stored but never read by this stub's simulation, and
        /// rotation is not simulated at all, unlike Unity.
        /// </summary>
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        internal Vector3 m_Acceleration;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// Moves the transform at once, where Unity applies the move in the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Force: m_Acceleration += force / mass; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    /// <summary>Holds the connected body where it was against this body when connected.</summary>
    public class Joint : Component
    {
        private Rigidbody m_ConnectedBody;
        internal Vector3 m_Offset, m_LastPosition;

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set
            {
                m_ConnectedBody = value;
                m_LastPosition = transform.position;
                if (value != null) m_Offset = value.position - transform.position;
            }
        }
    }

    public class FixedJoint : Joint { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : (collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float k_RestTolerance = 0.05f;
        const float k_ContactTolerance = 0.01f;
        static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

        internal static Vector3 Rotated(Quaternion q, Vector3 half)
        {
            Vector3 ax = q * new Vector3(half.x, 0, 0), ay = q * new Vector3(0, half.y, 0), az = q * new Vector3(0, 0, half.z);
            return new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
        }

        static List<GameObject> Active() => Engine.ActiveObjects().ToList();

        static List<Collider> Colliders(List<GameObject> active) => active.SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        #region Queries

        static List<RaycastHit> Sweep(Vector3 center, Vector3 half, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider collider in Colliders(Active()))
            {
                if ((layerMask & 1 << collider.gameObject.layer) == 0) continue;
                // Each collider counts as its world axis-aligned box, so a rotated collider is hit
                // as the larger box around it, unlike Unity, which sweeps against its real shape.
                Bounds b = collider.bounds;
                Vector3 lo = b.min - half, hi = b.max + half;
                bool inside = true;
                float enter = 0, exit = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    inside &= center[i] > lo[i] + 1e-5f && center[i] < hi[i] - 1e-5f;
                    if (Math.Abs(d[i]) < 1e-6f)
                    {
                        if (center[i] <= lo[i] + 1e-5f || center[i] >= hi[i] - 1e-5f) { exit = -1; }
                        continue;
                    }
                    float t1 = (lo[i] - center[i]) / d[i], t2 = (hi[i] - center[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (inside || exit < 0 || enter > exit || enter > maxDistance) continue;
                hits.Add(new RaycastHit { collider = collider, distance = enter, point = center + d * enter });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            // The oriented box is widened to the axis-aligned box that holds it before sweeping,
            // where Unity sweeps the rotated box itself.
            List<RaycastHit> hits = Sweep(center, Rotated(orientation, halfExtents), direction, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask) =>
            Sweep(center, Rotated(orientation, halfExtents), direction, maxDistance, layerMask).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Sweep(origin, Vector3.zero, direction, maxDistance, DefaultRaycastLayers).Count > 0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Sweep(ray.origin, Vector3.zero, ray.direction, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }

        #endregion

        #region Simulation

        /// <summary>
        /// Triggers need the boxes to overlap; a collision needs faces touching: overlap deeper than
        /// the contact tolerance on two axes at least, and no gap wider than it on the third.
        /// </summary>
        static bool Touch(Bounds a, Bounds b, bool trigger)
        {
            int overlapping = 0;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(a.max[i], b.max[i]) - Math.Max(a.min[i], b.min[i]);
                if (overlap > (trigger ? 1e-3f : k_ContactTolerance)) overlapping++;
                else if (trigger || overlap < -k_ContactTolerance) return false;
            }
            return overlapping >= 2;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<GameObject> active = Active();
            List<Collider> colliders = Colliders(active);
            List<Rigidbody> bodies = active.SelectMany(go => go.GetComponents<Rigidbody>()).ToList();

            foreach (Joint joint in active.SelectMany(go => go.GetComponents<Joint>()))
            {
                Vector3 now = joint.transform.position;
                if (joint.connectedBody != null)
                {
                    // The connected body is set to the stored offset and given the joint's
                    // velocity, with no rotation and no forces, unlike Unity's joint solver.
                    joint.connectedBody.position = now + joint.m_Offset;
                    joint.connectedBody.velocity = (now - joint.m_LastPosition) / dt;
                }
                joint.m_LastPosition = now;
            }

            foreach (Rigidbody body in bodies)
            {
                if (body.isKinematic || (body.constraints & RigidbodyConstraints.FreezePosition) == RigidbodyConstraints.FreezePosition)
                {
                    body.m_Acceleration = Vector3.zero;
                    continue;
                }
                Vector3 v = body.velocity + (body.useGravity ? gravity : Vector3.zero) * dt + body.m_Acceleration * dt;
                body.m_Acceleration = Vector3.zero;
                v *= 1f / (1f + body.drag * dt);
                Vector3 move = v * dt;
                // Only a downward fall is stopped, on the highest collider top below the body's
                // boxes; sideways and upward moves pass through colliders, which Unity's solver
                // would push apart.
                if (v.y <= 0)
                {
                    Collider[] own = body.GetComponentsInChildren<Collider>();
                    var mine = own.Where(c => c.enabled && !c.isTrigger).ToList();
                    if (mine.Count > 0)
                    {
                        Bounds box = mine[0].bounds;
                        foreach (Collider c in mine.Skip(1)) box.Encapsulate(c.bounds);
                        float bottom = box.min.y, support = float.NegativeInfinity;
                        foreach (Collider c in colliders)
                        {
                            if (c.isTrigger || own.Contains(c)) continue;
                            Bounds b = c.bounds;
                            if (b.max.x <= box.min.x + 1e-3f || b.min.x >= box.max.x - 1e-3f || b.max.z <= box.min.z + 1e-3f || b.min.z >= box.max.z - 1e-3f) continue;
                            if (b.max.y <= bottom + k_RestTolerance) support = Math.Max(support, b.max.y);
                        }
                        if (bottom + move.y <= support)
                        {
                            move = new Vector3(0, support - bottom, 0);
                            v = Vector3.zero;
                        }
                    }
                }
                if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) { move.x = 0; v.x = 0; }
                if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) { move.y = 0; v.y = 0; }
                if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) { move.z = 0; v.z = 0; }
                body.velocity = v;
                body.position += move;
            }

            var contacts = new HashSet<(Collider, Collider)>();
            var messages = new List<Action>();
            foreach (Collider a in colliders.Where(c => c.attachedRigidbody != null))
            {
                foreach (Collider b in colliders)
                {
                    if (a == b || (b.attachedRigidbody != null && b.attachedRigidbody == a.attachedRigidbody)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!Touch(a.bounds, b.bounds, trigger)) continue;
                    (Collider, Collider) key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    // Only Enter messages are sent, once when a pair first touches; Unity also
                    // sends Stay and Exit messages, which this stub never does.
                    if (!contacts.Add(key) || s_Contacts.Contains(key)) continue;
                    Collider first = a, second = b;
                    if (trigger)
                    {
                        messages.Add(() => Engine.SendToObject(first.gameObject, "OnTriggerEnter", second));
                        messages.Add(() => Engine.SendToObject(second.gameObject, "OnTriggerEnter", first));
                    }
                    else
                    {
                        messages.Add(() => Engine.SendToObject(first.gameObject, "OnCollisionEnter", new Collision { collider = second }));
                        messages.Add(() => Engine.SendToObject(second.gameObject, "OnCollisionEnter", new Collision { collider = first }));
                    }
                }
            }
            s_Contacts = contacts;
            foreach (Action message in messages) message();
        }

        #endregion
    }
}
