// Stand-in for Unity's 2D physics (UnityEngine): colliders, Rigidbody2D, the Physics2D queries,
// the trigger and collision messages, and ParticleSystem's collision reports. Plain geometry:
// circles and axis-aligned boxes, bodies stopped by solid colliders that have no body. A body that
// rests on such a collider has friction: each step its speed along the surface loses the friction
// times the push of the support (the speed it stopped along the normal), not past zero. The friction
// mixes the body's PhysicsMaterial2D with the support's as sqrt(a * b); a missing material, and every
// support, has Unity's default 0.4.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Collider2D() { Physics2D.colliders.Add(this); }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D b) return b;
                return null;
            }
        }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        // The world shape: a centre with a half size (boxes) or a radius (circles, r >= 0).
        internal virtual void Shape(out Vector2 c, out Vector2 h, out float r)
        {
            c = transform.TransformPoint(offset);
            h = Vector2.zero;
            r = 0;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override void Shape(out Vector2 c, out Vector2 h, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(offset);
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            h = new Vector2(r, r);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override void Shape(out Vector2 c, out Vector2 h, out float r) => Box(offset, size, out c, out h, out r);
        /// <summary>
        /// The box stays axis-aligned here, built from TransformPoint and lossyScale alone, so a
        /// rotated object keeps an upright box, while Unity turns a BoxCollider2D with its object.
        /// </summary>
        internal void Box(Vector2 off, Vector2 sz, out Vector2 c, out Vector2 h, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(off);
            h = new Vector2(Math.Abs(sz.x * s.x) / 2, Math.Abs(sz.y * s.y) / 2);
            r = -1;
        }
    }

    // Taken as the box around its points.
    public class PolygonCollider2D : BoxCollider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        /// <summary>
        /// Unity collides with the polygon's own outline instead, so here a slanted or concave
        /// polygon also blocks, and is hit, in the parts of its box that the outline leaves open.
        /// </summary>
        internal override void Shape(out Vector2 c, out Vector2 h, out float r)
        {
            Vector2 min = new Vector2(points.Min(p => p.x), points.Min(p => p.y)), max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
            Box(offset + (min + max) / 2, max - min, out c, out h, out r);
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public class PhysicsMaterial2D : Object
    {
        public float friction = Rigidbody2D.DefaultFriction;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;
        public float drag;
        public bool freezeRotation;
        public PhysicsMaterial2D sharedMaterial;
        internal const float DefaultFriction = 0.4f;
        Vector2 force;
        internal Vector2 before;

        public Rigidbody2D() { Physics2D.bodies.Add(this); }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass;
            else force += f;
        }
        public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.rotation * f, mode);
        /// <summary>
        /// The position is ignored in this stub, so only velocity changes; Unity also adds torque
        /// when the point lies off the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);

        internal void Step(float dt, List<Collider2D> live, List<Collider2D> statics)
        {
            before = velocity;
            Vector2 v = velocity + (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            if (drag > 0) v *= 1 / (1 + dt * drag);
            // Only these colliders are swept, and only against statics, so two bodies pass through
            // each other here, while Unity makes them collide.
            var own = live.Where(c => !c.isTrigger && c.attachedRigidbody == this).ToList();
            for (int axis = 0; axis < 2; axis++)
            {
                float d = (axis == 0 ? v.x : v.y) * dt, allowed = Physics2D.Sweep(own, statics, d, axis);
                Vector3 p = transform.position;
                if (axis == 0) p.x += allowed; else p.y += allowed;
                transform.position = p;
                if (Math.Abs(allowed) < Math.Abs(d) - 1e-6f) { if (axis == 0) v.x = 0; else { if (d < 0) v.x = Slow(v.x, -v.y); v.y = 0; } }
            }
            // Contacts never change angularVelocity in this stub; Unity also spins a body struck
            // off its centre.
            if (angularVelocity != 0 && !freezeRotation)
                transform.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * transform.rotation;
            velocity = v;
        }

        // The speed along the surface after friction with a support that stopped `push` of speed.
        float Slow(float along, float push)
        {
            float friction = (float)Math.Sqrt((sharedMaterial != null ? sharedMaterial.friction : DefaultFriction) * DefaultFriction);
            return Math.Sign(along) * Math.Max(0, Math.Abs(along) - friction * push);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static List<Collider2D> colliders = new List<Collider2D>();
        internal static List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Reset()
        {
            colliders = new List<Collider2D>();
            bodies = new List<Rigidbody2D>();
            contacts = new Dictionary<(Collider2D, Collider2D), bool>();
            gravity = new Vector2(0, -9.81f);
        }

        static float Axis(Vector2 v, int i) => i == 0 ? v.x : v.y;

        // How far a body's solid colliders can move along one axis before they meet a solid collider without a body.
        internal static float Sweep(List<Collider2D> own, List<Collider2D> statics, float d, int axis)
        {
            if (d == 0) return 0;
            float allowed = d;
            int p = 1 - axis;
            foreach (Collider2D o in own)
            {
                o.Shape(out Vector2 oc, out Vector2 oh, out _);
                foreach (Collider2D s in statics)
                {
                    s.Shape(out Vector2 sc, out Vector2 sh, out _);
                    if (Math.Abs(Axis(oc, p) - Axis(sc, p)) >= Axis(oh, p) + Axis(sh, p) - 1e-4f) continue;
                    float gap = Math.Abs(Axis(sc, axis) - Axis(oc, axis)) - Axis(oh, axis) - Axis(sh, axis);
                    if (gap < -1e-3f) continue;
                    if (d > 0 && Axis(sc, axis) > Axis(oc, axis)) allowed = Math.Min(allowed, Math.Max(0, gap));
                    if (d < 0 && Axis(sc, axis) < Axis(oc, axis)) allowed = Math.Max(allowed, -Math.Max(0, gap));
                }
            }
            return allowed;
        }

        static Vector2 Closest(Vector2 c, Vector2 h, float r, Vector2 p)
        {
            if (r >= 0) return c + (p - c).normalized * r;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        static bool Overlap(Vector2 ac, Vector2 ah, float ar, Vector2 bc, Vector2 bh, float br, float eps)
        {
            if (ar < 0 && br < 0)
                return Math.Abs(ac.x - bc.x) <= ah.x + bh.x + eps && Math.Abs(ac.y - bc.y) <= ah.y + bh.y + eps;
            if (ar >= 0 && br >= 0) return Vector2.Distance(ac, bc) <= ar + br + eps;
            if (ar >= 0) return Overlap(bc, bh, br, ac, ah, ar, eps);
            return Vector2.Distance(Closest(ac, ah, -1, bc), bc) <= br + eps;
        }

        // The distance along a unit direction at which a ray (or a circle of radius inflate) meets the shape.
        static bool Ray(Collider2D col, Vector2 o, Vector2 d, float max, float inflate, out float t, out Vector2 n)
        {
            col.Shape(out Vector2 c, out Vector2 h, out float r);
            t = 0;
            n = -d;
            if (r >= 0)
            {
                float R = r + inflate;
                Vector2 oc = o - c;
                if (oc.sqrMagnitude <= R * R) return true;
                if (d.sqrMagnitude == 0) return false;
                float b = Vector2.Dot(oc, d), disc = b * b - (oc.sqrMagnitude - R * R);
                if (disc < 0) return false;
                t = -b - (float)Math.Sqrt(disc);
                n = (o + d * t - c).normalized;
                return t >= 0 && t <= max;
            }
            // A circle cast meets a box as a ray meets the box grown by the radius on every side,
            // square corners included, so near a corner this stub reports a hit that Unity's round
            // sweep misses or meets later.
            h += new Vector2(inflate, inflate);
            if (Math.Abs(o.x - c.x) <= h.x && Math.Abs(o.y - c.y) <= h.y) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = Axis(o, i), di = Axis(d, i), lo = Axis(c, i) - Axis(h, i), hi = Axis(c, i) + Axis(h, i);
                if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; n = i == 0 ? new Vector2(-Math.Sign(di), 0) : new Vector2(0, -Math.Sign(di)); }
                tmax = Math.Min(tmax, t2);
            }
            t = tmin;
            return tmin <= tmax && tmin >= 0 && tmin <= max;
        }

        static IEnumerable<Collider2D> Live(int mask) => colliders.ToList().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0);

        static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Live(layerMask))
                if (Ray(c, origin, d, distance, radius, out float t, out Vector2 n))
                    hits.Add(new RaycastHit2D { collider = c, distance = t, normal = n, point = t == 0 ? origin : origin + d * t - n * radius });
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0, direction, distance, layerMask);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) =>
            Raycast(start, end - start, (end - start).magnitude, layerMask);
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, radius, direction, distance, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = AllLayers) =>
            Live(layerMask).Where(c => { c.Shape(out Vector2 cc, out Vector2 h, out float r); return Overlap(point, Vector2.zero, radius, cc, h, r, 0); }).ToArray();

        // One physics step: bodies move, then overlaps that began, lasted or ended send their messages.
        internal static void Step(float dt)
        {
            colliders.RemoveAll(c => c.destroyed);
            bodies.RemoveAll(b => b.destroyed);
            var live = colliders.Where(c => c.Live).ToList();
            var statics = live.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (Rigidbody2D b in bodies.ToList())
                if (!b.destroyed && b.gameObject.activeInHierarchy) b.Step(dt, live, statics);

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var shapes = live.Select(c => { c.Shape(out Vector2 cc, out Vector2 h, out float r); return (c, cc, h, r, body: c.attachedRigidbody); }).ToList();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    var a = shapes[i];
                    var b = shapes[j];
                    if (a.body == null && b.body == null || a.body == b.body) continue;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    if (Overlap(a.cc, a.h, a.r, b.cc, b.h, b.r, trigger ? 0 : 0.02f)) now[(a.c, b.c)] = trigger;
                }
            foreach (var pair in contacts)
                if (!now.ContainsKey(pair.Key)) Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit2D");
            foreach (var pair in now)
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, contacts.ContainsKey(pair.Key) ? "Stay2D" : "Enter2D");
            contacts = now;
        }

        // A collider that goes away ends its overlaps while its object still stands.
        internal static void Forget(Collider2D c)
        {
            foreach (var pair in contacts.Keys.Where(k => ReferenceEquals(k.Item1, c) || ReferenceEquals(k.Item2, c)).ToList())
            {
                bool trigger = contacts[pair];
                contacts.Remove(pair);
                Send(pair.Item1, pair.Item2, trigger, "Exit2D");
            }
        }

        static void Send(Collider2D a, Collider2D b, bool trigger, string when)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + when, b);
                Deliver(b, "OnTrigger" + when, a);
                return;
            }
            Deliver(a, "OnCollision" + when, Collision(a, b));
            Deliver(b, "OnCollision" + when, Collision(b, a));
        }

        static Collision2D Collision(Collider2D self, Collider2D other)
        {
            self.Shape(out Vector2 sc, out _, out _);
            other.Shape(out Vector2 oc, out Vector2 oh, out float or);
            Vector2 point = Closest(oc, oh, or, sc);
            Vector2 Velocity(Collider2D c) => c.attachedRigidbody is Rigidbody2D r && !r.destroyed ? r.before : Vector2.zero;
            return new Collision2D
            {
                collider = other,
                relativeVelocity = Velocity(other) - Velocity(self),
                contacts = new[] { new ContactPoint2D { point = point, normal = (sc - point).normalized } },
            };
        }

        static void Deliver(Collider2D to, string message, object arg)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour b in to.GetComponents<MonoBehaviour>())
                if (b.awoken) Engine.Call(b, message, arg);
        }
    }

    public struct ParticleCollisionEvent
    {
        public Component colliderComponent;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        readonly List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        // The host reports a particle of this system hitting a collider, as the engine's particle step would.
        public void Collide(Collider2D other)
        {
            events.Add(new ParticleCollisionEvent { colliderComponent = other });
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) Engine.Call(b, "OnParticleCollision", other.gameObject);
            foreach (MonoBehaviour b in other.GetComponents<MonoBehaviour>()) Engine.Call(b, "OnParticleCollision", gameObject);
            events.Clear();
        }

        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(events.Where(e => e.colliderComponent.gameObject == go));
            return collisionEvents.Count;
        }
    }
}

// Stand-in for ExtinguishableFire of the engine vendor's particle sample pack, which cannot be had:
// putting the fire out stops the particle systems on it and its children.
public class ExtinguishableFire : UnityEngine.MonoBehaviour
{
    public void Extinguish()
    {
        foreach (UnityEngine.ParticleSystem p in GetComponentsInChildren<UnityEngine.ParticleSystem>()) p.Stop();
    }
}
