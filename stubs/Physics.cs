// Stand-in for the Unity engine (not Unity's code): plain physics on world-aligned boxes. Box colliders
// are their bounds, a sphere overlaps as a sphere but is cast against as its bounding box; casts skip a
// collider they start inside. A character controller stands on what is below it and a wall stops it
// without sliding; a rigidbody falls, flies by its velocity and rests on the first top it meets, with no
// rotation, bounce, friction or side collisions.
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
        public Box Shift(Vector3 by) => new Box { min = min + by, max = max + by };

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

        /// <summary>Whether this collider and a world box overlap.</summary>
        internal virtual bool Overlaps(Box other) => WorldBox.Overlaps(other);

        internal static bool Overlap(Collider a, Collider b) => b is SphereCollider ? b.Overlaps(a.WorldBox) : a.Overlaps(b.WorldBox);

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
        public float radius { get; set; } = 0.5f;

        float WorldRadius
        {
            get
            {
                var s = Abs(transform.lossyScale);
                return radius * Math.Max(s.x, Math.Max(s.y, s.z));
            }
        }

        internal override Box WorldBox => new Box(transform.position, Vector3.one * WorldRadius);

        /// <summary>The nearest point of the box lies within the radius.</summary>
        internal override bool Overlaps(Box other)
        {
            var c = transform.position;
            var nearest = new Vector3(Mathf.Clamp(c.x, other.min.x, other.max.x), Mathf.Clamp(c.y, other.min.y, other.max.y),
                Mathf.Clamp(c.z, other.min.z, other.max.z));
            return (nearest - c).magnitude <= WorldRadius;
        }
    }

    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public bool isGrounded { get; private set; }

        internal override Box WorldBox => new Box(transform.TransformPoint(center), new Vector3(radius, height * 0.5f, radius));

        /// <summary>Moves by the motion. The horizontal part stops where the body would overlap a solid
        /// collider whose top is above its feet (a wall); a move down stops on the top of the highest solid
        /// collider whose top the feet cross. A disabled controller does not move.</summary>
        public void Move(Vector3 motion)
        {
            if (!Live) return;
            var box = WorldBox;
            var flat = new Vector3(motion.x, 0f, motion.z);
            var moved = box.Shift(flat).Expand(Vector3.one * -1e-3f);
            if (Physics.Solids(this).Any(c => c.WorldBox.max.y > box.min.y + 1e-3f && c.Overlaps(moved))) flat = Vector3.zero;
            var pos = transform.position + flat;
            isGrounded = false;
            if (motion.y < 0f)
            {
                float? top = Physics.Landing(this, box.Shift(flat), motion.y);
                isGrounded = top != null;
                pos.y += isGrounded ? top.Value - box.min.y : motion.y;
            }
            else pos.y += motion.y;
            transform.position = pos;
        }
    }

    public enum ForceMode { Impulse }
    public enum RigidbodyInterpolation { None, Interpolate }
    public enum CollisionDetectionMode { Discrete, ContinuousDynamic }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Every body weighs 1 kg, so an impulse is a change of velocity.
            if (!isKinematic) velocity += force;
        }

        /// <summary>One step of a dynamic body: gravity, the move by its velocity, and a rest on the first
        /// solid top that its collider's bottom crosses on the way down.</summary>
        internal void Simulate(float dt)
        {
            if (destroyed || !gameObject.activeInHierarchy || isKinematic) return;
            if (useGravity) velocity += new Vector3(0f, -9.81f * dt, 0f);
            var move = velocity * dt;
            var own = GetComponent<Collider>();
            if (move.y < 0f && own != null && own.Live && !own.isTrigger)
            {
                var box = own.WorldBox;
                var flat = new Vector3(move.x, 0f, move.z);
                float? top = Physics.Landing(this, box.Shift(flat), move.y);
                if (top != null)
                {
                    transform.position += new Vector3(move.x, top.Value - box.min.y, move.z);
                    velocity = Vector3.zero;
                    return;
                }
            }
            transform.position += move;
        }
    }

    public enum QueryTriggerInteraction { Ignore, Collide }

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

        internal static IEnumerable<Collider> AllLive() =>
            EngineHost.Live().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.Live);

        /// <summary>Live solid colliders that are not carried by the body itself or its children.</summary>
        internal static IEnumerable<Collider> Solids(Component body) =>
            AllLive().Where(c => !c.isTrigger && c != body && !c.transform.IsChildOf(body.transform));

        /// <summary>The highest top of a solid collider under the box that its bottom crosses when it moves down by dy.</summary>
        internal static float? Landing(Component body, Box box, float dy)
        {
            float? top = null;
            foreach (var c in Solids(body))
            {
                var b = c.WorldBox;
                bool under = box.min.x <= b.max.x && box.max.x >= b.min.x && box.min.z <= b.max.z && box.max.z >= b.min.z;
                if (under && b.max.y <= box.min.y + 1e-3f && b.max.y >= box.min.y + dy && (top == null || b.max.y > top))
                    top = b.max.y;
            }
            return top;
        }

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q) =>
            (layerMask & 1) == 0 ? Enumerable.Empty<Collider>()
                : AllLive().Where(c => q != QueryTriggerInteraction.Ignore || !c.isTrigger);
    }
}
