// Stand-in for the Unity engine (UnityEngine): plain 2D physics. Every collider is an axis-aligned box
// as large as its object's world scale, bodies fall and are pushed out of solid boxes, and contacts
// are sent as Unity's messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        internal Vector2 force;

        public Vector2 position { get { return transform.position; } }

        /// <summary>
        /// The force becomes velocity over one step with no mass applied, which matches Unity's
        /// default force mode only for a body of mass 1, and there is no gravity scale either.
        /// </summary>
        public void AddForce(Vector2 f)
        {
            force = force + f;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Vector2 center { get { return transform.position; } }
        internal Vector2 half
        {
            get { return new Vector2(Math.Abs(transform.lossyScale.x) / 2, Math.Abs(transform.lossyScale.y) / 2); }
        }
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static Dictionary<Rigidbody2D, Dictionary<Collider2D, bool>> contacts = new Dictionary<Rigidbody2D, Dictionary<Collider2D, bool>>();

        static List<T> Live<T>() where T : Component
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => !c.destroyed).ToList();
        }

        /// <summary>
        /// How far apart two boxes are on each axis: below 0 they overlap by that much.
        /// </summary>
        static Vector2 Gap(Collider2D a, Collider2D b)
        {
            Vector2 d = a.center - b.center;
            return new Vector2(Math.Abs(d.x) - a.half.x - b.half.x, Math.Abs(d.y) - a.half.y - b.half.y);
        }

        /// <summary>
        /// One step: bodies that are not kinematic fall, move and are pushed out of solid boxes along
        /// the shallowest axis; then each body's contacts are compared with the last step's.
        /// </summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Collider2D> colliders = Live<Collider2D>();
            List<Rigidbody2D> bodies = Live<Rigidbody2D>();
            foreach (Rigidbody2D body in bodies.Where(b => !b.isKinematic))
            {
                body.velocity = body.velocity + (gravity + body.force) * dt;
                body.force = Vector2.zero;
                body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
                Collider2D own = body.GetComponent<Collider2D>();
                if (own == null) continue;
                foreach (Collider2D other in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject))
                {
                    Vector2 gap = Gap(own, other);
                    if (gap.x >= 0 || gap.y >= 0) continue;
                    Vector2 d = own.center - other.center;
                    Vector3 p = body.transform.position;
                    if (gap.x > gap.y)
                    {
                        body.transform.position = new Vector3(p.x - gap.x * (d.x >= 0 ? 1 : -1), p.y, p.z);
                        body.velocity = new Vector2(0, body.velocity.y);
                    }
                    else
                    {
                        body.transform.position = new Vector3(p.x, p.y - gap.y * (d.y >= 0 ? 1 : -1), p.z);
                        body.velocity = new Vector2(body.velocity.x, 0);
                    }
                }
            }

            foreach (Rigidbody2D gone in contacts.Keys.Where(b => !b).ToList())
            {
                contacts.Remove(gone);
            }
            foreach (Rigidbody2D body in bodies)
            {
                Collider2D own = body.GetComponent<Collider2D>();
                if (own == null) continue;
                Dictionary<Collider2D, bool> now = new Dictionary<Collider2D, bool>();
                foreach (Collider2D other in colliders.Where(c => c.gameObject != body.gameObject))
                {
                    Vector2 gap = Gap(own, other);
                    if (other.isTrigger ? gap.x < 0 && gap.y < 0 : gap.x < 0.01f && gap.y < 0.01f)
                    {
                        now[other] = other.isTrigger;
                    }
                }
                contacts.TryGetValue(body, out Dictionary<Collider2D, bool> before);
                before = before ?? new Dictionary<Collider2D, bool>();
                contacts[body] = now;
                foreach (var c in before.Where(c => !now.TryGetValue(c.Key, out bool t) || t != c.Value))
                {
                    Send(body, c.Key, c.Value, "Exit");
                }
                foreach (var c in now)
                {
                    Send(body, c.Key, c.Value, before.TryGetValue(c.Key, out bool t) && t == c.Value ? "Stay" : "Enter");
                }
            }
        }

        /// <summary>
        /// Messages go only to the body's own object, while Unity also sends them to the other
        /// collider's object.
        /// </summary>
        static void Send(Rigidbody2D body, Collider2D other, bool trigger, string phase)
        {
            if (!body) return;
            if (trigger)
            {
                body.gameObject.SendMessage("OnTrigger" + phase + "2D", other);
            }
            else
            {
                body.gameObject.SendMessage("OnCollision" + phase + "2D", new Collision2D { collider = other });
            }
        }

        /// <summary>
        /// The first solid box on a layer in the mask that the segment from start to end crosses.
        /// </summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            // Trigger boxes are never hit here, while Unity's queries hit triggers by default
            // unless the physics settings turn that off.
            foreach (Collider2D c in Live<Collider2D>().Where(c => !c.isTrigger && (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float enter = 0, leave = 1;
                float[] s = { start.x, start.y }, d = { end.x - start.x, end.y - start.y };
                float[] lo = { c.center.x - c.half.x, c.center.y - c.half.y }, hi = { c.center.x + c.half.x, c.center.y + c.half.y };
                for (int i = 0; i < 2 && enter <= leave; i++)
                {
                    if (d[i] == 0)
                    {
                        if (s[i] < lo[i] || s[i] > hi[i]) enter = 2;
                        continue;
                    }
                    float t1 = (lo[i] - s[i]) / d[i], t2 = (hi[i] - s[i]) / d[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    leave = Math.Min(leave, Math.Max(t1, t2));
                }
                if (enter <= leave && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }
    }
}
