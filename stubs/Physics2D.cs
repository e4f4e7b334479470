/*
 * Stand-in for the Unity engine: plain 2D physics on axis-aligned bounds. Each fixed step moves
 * bodies, sends OnTriggerEnter2D and OnCollisionEnter2D for new contacts, and keeps Dynamic bodies
 * out of solid colliders that have no body or a Static one. No gravity and no rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum RigidbodyConstraints2D { None, FreezeRotation = 4 }
    public enum CollisionDetectionMode2D { Discrete, Continuous }
    public enum RigidbodyInterpolation2D { None, Interpolate }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        [NonSerialized] private Vector2? moveTarget;

        public RigidbodyType2D bodyType;
        public Vector2 linearVelocity;
        public float mass = 1f;
        public float linearDamping;
        /// <summary>
        /// gravityScale is kept but never applied, so Dynamic bodies do not fall, whereas Unity
        /// pulls them down by it.
        /// </summary>
        public float gravityScale = 1f;
        public bool simulated = true;
        public RigidbodyConstraints2D constraints;
        public CollisionDetectionMode2D collisionDetectionMode;
        public RigidbodyInterpolation2D interpolation;

        public Vector2 position { get => transform.position; set => transform.position = value; }

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public void MovePosition(Vector2 position) => moveTarget = position;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            linearVelocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);

        internal void Move(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic) linearVelocity /= 1f + dt * linearDamping;
            position = moveTarget ?? position + linearVelocity * dt;
            moveTarget = null;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(offset, scale), Extent(new Vector2(Math.Abs(scale.x), Math.Abs(scale.y))));
            }
        }

        internal abstract Vector3 Extent(Vector2 scale);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector3 Extent(Vector2 scale) => new Vector3(size.x * scale.x, size.y * scale.y);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector3 Extent(Vector2 scale) => Vector3.one * (2f * radius * Math.Max(scale.x, scale.y));
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        private static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
            else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) { ignoredPairs.Add((collider1, collider2)); ignoredPairs.Add((collider2, collider1)); }
            else { ignoredPairs.Remove((collider1, collider2)); ignoredPairs.Remove((collider2, collider1)); }
        }

        /// <summary>
        /// The angle is ignored and the box stays axis-aligned, while Unity rotates it; the first
        /// overlapping collider found is returned.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Colliders().FirstOrDefault(c => InMask(c, layerMask) && Overlap(new Bounds(point, size), c.bounds));

        // The box swept from origin along direction for distance; hits are the colliders it touches.
        public static int BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            Vector2 end = origin + direction.normalized * distance;
            var swept = new Bounds((origin + end) / 2f, new Vector2(size.x + Math.Abs(end.x - origin.x), size.y + Math.Abs(end.y - origin.y)));
            int count = 0;
            foreach (Collider2D c in Colliders())
            {
                if (count == results.Length) break;
                if (contactFilter.useLayerMask && !InMask(c, contactFilter.layerMask)) continue;
                if (Overlap(swept, c.bounds)) results[count++] = new RaycastHit2D { collider = c, distance = Vector2.Distance(origin, c.bounds.center) };
            }
            return count;
        }

        internal static void Reset()
        {
            ignoredLayers.Clear();
            ignoredPairs.Clear();
            contacts.Clear();
        }

        private static Collider2D[] Colliders() =>
            Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>())
                .Where(c => c.enabled && (c.attachedRigidbody == null || c.attachedRigidbody.simulated)).ToArray();

        private static bool InMask(Collider2D c, int mask) => (mask & 1 << c.gameObject.layer) != 0;

        private static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        private static bool Ignored(Collider2D a, Collider2D b) =>
            ignoredPairs.Contains((a, b)) || ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer));

        private static bool Moves(Rigidbody2D body) => body != null && body.bodyType != RigidbodyType2D.Static;

        internal static void Step(float dt)
        {
            Rigidbody2D[] bodies = Engine.live.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>())
                .Where(b => b != null && b.simulated && Moves(b)).ToArray();
            foreach (Rigidbody2D body in bodies) body.Move(dt);

            Collider2D[] all = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            foreach (Collider2D a in all.Where(c => Moves(c.attachedRigidbody)))
            {
                foreach (Collider2D b in all)
                {
                    // Kinematic bodies here get collision contacts with Static and Kinematic
                    // colliders too, which Unity by default gives only against Dynamic bodies.
                    if (a == b || a.attachedRigidbody == b.attachedRigidbody || Ignored(a, b) || !Overlap(a.bounds, b.bounds)) continue;
                    var pair = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (now.Add(pair) && !contacts.Contains(pair)) entered.Add(pair);
                }
            }
            contacts = now;

            Collider2D[] solids = all.Where(c => !c.isTrigger && !Moves(c.attachedRigidbody)).ToArray();
            foreach (Rigidbody2D body in bodies.Where(b => b.bodyType == RigidbodyType2D.Dynamic))
                foreach (Collider2D a in all.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                    foreach (Collider2D b in solids)
                        if (!Ignored(a, b)) PushOut(body, a, b);

            // Only Enter messages are sent here; Unity also sends the Stay and Exit messages.
            foreach (var (a, b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a.gameObject, "OnTriggerEnter2D", b);
                    SendAll(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D(b));
                    SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D(a));
                }
            }
        }

        // Moves the body along the axis of least overlap, and stops its motion into the collider.
        private static void PushOut(Rigidbody2D body, Collider2D mine, Collider2D solid)
        {
            Bounds a = mine.bounds, b = solid.bounds;
            if (!Overlap(a, b)) return;
            float right = b.max.x - a.min.x, left = a.max.x - b.min.x, up = b.max.y - a.min.y, down = a.max.y - b.min.y;
            float dx = right < left ? right : -left, dy = up < down ? up : -down;
            if (Math.Abs(dx) < Math.Abs(dy))
            {
                body.position += new Vector2(dx, 0f);
                if (body.linearVelocity.x * dx < 0f) body.linearVelocity.x = 0f;
            }
            else
            {
                body.position += new Vector2(0f, dy);
                if (body.linearVelocity.y * dy < 0f) body.linearVelocity.y = 0f;
            }
        }

        private static void SendAll(GameObject target, string message, object argument)
        {
            if (target.activeInHierarchy)
                foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>()) Engine.Send(script, message, argument);
        }
    }
}
