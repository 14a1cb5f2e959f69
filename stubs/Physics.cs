// Stand-in for the Unity engine (not Unity's code): plain physics on world-aligned boxes. Colliders are
// their bounds; casts skip a collider they start inside; a character controller stops on what is below
// it and nothing else; rigidbodies hold their fields and are not simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal struct Box
    {
        public Vector3 min, max;
        public Box(Vector3 center, Vector3 half) { min = center - half; max = center + half; }

        public bool Overlaps(Box o) =>
            min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;

        public bool Contains(Vector3 p) =>
            p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;

        public Box Expand(Vector3 half) => new Box { min = min - half, max = max + half };

        /// <summary>Distance along a unit direction to where the ray enters the box.</summary>
        public bool Ray(Vector3 o, Vector3 d, out float distance)
        {
            float near = 0f, far = float.MaxValue;
            distance = 0f;
            return Slab(o.x, d.x, min.x, max.x, ref near, ref far) && Slab(o.y, d.y, min.y, max.y, ref near, ref far)
                && Slab(o.z, d.z, min.z, max.z, ref near, ref far) && (distance = near) >= 0f;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-8f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            near = Math.Max(near, t1);
            far = Math.Min(far, t2);
            return near <= far;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal abstract Box WorldBox { get; }
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        /// <summary>The Rigidbody or CharacterController that carries this collider, if any.</summary>
        internal Component Body => this is CharacterController ? this
            : (Component)GetComponentInParent<Rigidbody>() ?? GetComponentInParent<CharacterController>();

        protected Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Box WorldBox => new Box(transform.TransformPoint(center), Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Box WorldBox
        {
            get
            {
                var s = Abs(transform.lossyScale);
                return new Box(transform.TransformPoint(center), Vector3.one * radius * Math.Max(s.x, Math.Max(s.y, s.z)));
            }
        }
    }

    public enum CollisionFlags { None = 0, Below = 4 }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public bool isGrounded { get; private set; }

        internal override Box WorldBox => new Box(transform.TransformPoint(center), new Vector3(radius, height * 0.5f, radius));

        /// <summary>Moves by the motion; a move down stops on the top of the highest solid collider whose
        /// top the feet cross. Walls are not resolved. A disabled controller does not move.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!Live) return CollisionFlags.None;
            var box = WorldBox;
            float feet = box.min.y;
            var pos = transform.position + new Vector3(motion.x, 0f, motion.z);
            isGrounded = false;
            if (motion.y < 0f)
            {
                float x0 = box.min.x + motion.x, x1 = box.max.x + motion.x, z0 = box.min.z + motion.z, z1 = box.max.z + motion.z;
                float? top = null;
                foreach (var c in AllLive())
                {
                    if (c.isTrigger || c == this || c.transform.IsChildOf(transform)) continue;
                    var b = c.WorldBox;
                    bool under = x0 <= b.max.x && x1 >= b.min.x && z0 <= b.max.z && z1 >= b.min.z;
                    if (under && b.max.y <= feet + 1e-3f && b.max.y >= feet + motion.y && (top == null || b.max.y > top))
                        top = b.max.y;
                }
                isGrounded = top != null;
                pos.y += isGrounded ? top.Value - feet : motion.y;
            }
            else pos.y += motion.y;
            transform.position = pos;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }

        internal static IEnumerable<Collider> AllLive() =>
            EngineHost.Live().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.Live);
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static implicit operator int(LayerMask m) => m.value;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>Every collider on the ray within the distance, in no set order. Every object is on the
        /// default layer, so a mask without bit 0 hits nothing.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
            {
                var box = c.WorldBox;
                if (box.Contains(origin) || !box.Ray(origin, dir, out float d) || d > maxDistance) continue;
                hits.Add(new RaycastHit { collider = c, distance = d });
            }
            return hits.ToArray();
        }

        /// <summary>Sweeps a world-aligned box (the orientation is not used) and reports the nearest hit.</summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo,
            Quaternion orientation, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var dir = direction.normalized;
            hitInfo = default;
            bool found = false;
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
            {
                var box = c.WorldBox.Expand(halfExtents);
                if (box.Contains(center) || !box.Ray(center, dir, out float d) || d > maxDistance) continue;
                if (found && d >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = c, distance = d };
                found = true;
            }
            return found;
        }

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q) =>
            (layerMask & 1) == 0 ? Enumerable.Empty<Collider>()
                : CharacterController.AllLive().Where(c => q != QueryTriggerInteraction.Ignore || !c.isTrigger);
    }
}
