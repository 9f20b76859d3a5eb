// A plain stand-in for the Unity engine, not the engine: 2-D bodies, circle colliders and contacts.
// Bodies move by their velocity; there is no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    /// <summary>
    /// Every collider here is a circle of this radius around its object's position.
    /// </summary>
    public class Collider2D : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask _mask)
        {
            return _mask.value;
        }

        public static implicit operator LayerMask(int _value)
        {
            return new LayerMask { value = _value };
        }
    }

    public struct RaycastHit2D
    {
        public Transform transform;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Only the cast the scripts make: with distance 0 it returns every collider on the masked
        /// layers that the circle overlaps. The direction is not used.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 _origin, float _radius, Vector2 _direction,
            float _distance, int _layer_mask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var collider in Engine.Active<Collider2D>())
            {
                if ((_layer_mask & (1 << collider.gameObject.layer)) != 0
                    && Vector3.Distance(_origin, collider.transform.position) < _radius + collider.radius)
                {
                    hits.Add(new RaycastHit2D { transform = collider.transform });
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// Moves the Dynamic bodies, then sends the enter messages for each pair of colliders that
        /// overlaps now and did not on the last step: OnTriggerEnter2D if either is a trigger, else
        /// OnCollisionEnter2D, which needs a Dynamic body on one side.
        /// </summary>
        public static void Simulate(float _step)
        {
            foreach (var body in Engine.Active<Rigidbody2D>())
            {
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.position = body.position + body.velocity * _step;
                }
            }

            var colliders = Engine.Active<Collider2D>();
            var now_touching = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    var body_a = a.GetComponent<Rigidbody2D>();
                    var body_b = b.GetComponent<Rigidbody2D>();
                    bool dynamic = (body_a != null && body_a.bodyType == RigidbodyType2D.Dynamic)
                        || (body_b != null && body_b.bodyType == RigidbodyType2D.Dynamic);
                    if ((body_a == null && body_b == null) || (!dynamic && !a.isTrigger && !b.isTrigger)
                        || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius)
                    {
                        continue;
                    }
                    now_touching.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        entered.Add((a, b));
                    }
                }
            }
            touching = now_touching;

            foreach (var (a, b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    a.SendMessage("OnTriggerEnter2D", b);
                    b.SendMessage("OnTriggerEnter2D", a);
                }
                else
                {
                    a.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    b.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
        }
    }
}
