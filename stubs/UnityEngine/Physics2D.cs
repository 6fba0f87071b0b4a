// Part of the plain stand-in of Unity (see README): 2D physics, plain. Axis-aligned circles and boxes and
// tilemap cells, no rotation, no bounce, no friction. Bodies move by their velocity, push the bodies they run
// into and stop at other solid colliders; triggers and contacts send their messages; queries answer from the
// colliders as they stand.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Vector2 relativeVelocity;
    }

    public class Rigidbody2D : Component
    {
        private Vector2 currentVelocity;
        public float mass = 1;
        /// <summary>
        /// Kept but never applied in this stub, so bodies do not turn; Unity rotates a body by its
        /// angular velocity.
        /// </summary>
        public float angularVelocity;
        public RigidbodyConstraints2D constraints;
        [NonSerialized] internal Vector2? moveTarget;

        public Vector2 velocity
        {
            get
            {
                checkAlive();
                return currentVelocity;
            }
            set
            {
                checkAlive();
                currentVelocity = value;
            }
        }

        // its transform's
        public Vector2 position
        {
            get
            {
                checkAlive();
                return transform.position;
            }
            set
            {
                checkAlive();
                transform.position = new Vector3(value.x, value.y, transform.position.z);
            }
        }

        // moves there in the next physics step, stopping at what is solid
        public void MovePosition(Vector2 position)
        {
            moveTarget = position;
        }
    }

    // One solid piece of a collider: a circle or an axis-aligned box.
    internal struct Shape
    {
        public bool circle;
        public Vector2 center;
        public float radius;
        public Vector2 half;
        public long key;

        public Vector2 min { get { return circle ? center - new Vector2(radius, radius) : center - half; } }
        public Vector2 max { get { return circle ? center + new Vector2(radius, radius) : center + half; } }

        public static Shape box(Vector2 center, Vector2 half, long key = 0)
        {
            return new Shape { center = center, half = new Vector2(Math.Abs(half.x), Math.Abs(half.y)), key = key };
        }

        public bool contains(Vector2 p)
        {
            if (circle)
            {
                return (p - center).magnitude < radius;
            }
            return Math.Abs(p.x - center.x) < half.x && Math.Abs(p.y - center.y) < half.y;
        }

        public bool overlaps(Shape o, float margin = 0)
        {
            if (circle && o.circle)
            {
                return (center - o.center).magnitude < radius + o.radius + margin;
            }
            if (circle || o.circle)
            {
                Shape c = circle ? this : o;
                Shape b = circle ? o : this;
                Vector2 closest = new Vector2(Mathf.Clamp(c.center.x, b.center.x - b.half.x, b.center.x + b.half.x),
                    Mathf.Clamp(c.center.y, b.center.y - b.half.y, b.center.y + b.half.y));
                return (c.center - closest).magnitude < c.radius + margin;
            }
            return Math.Abs(center.x - o.center.x) < half.x + o.half.x + margin && Math.Abs(center.y - o.center.y) < half.y + o.half.y + margin;
        }

        // the distance along a unit direction at which the ray enters this shape, or -1
        public float raycast(Vector2 origin, Vector2 dir)
        {
            if (circle)
            {
                Vector2 m = origin - center;
                float b = m.x * dir.x + m.y * dir.y;
                float c = m.x * m.x + m.y * m.y - radius * radius;
                if (c <= 0)
                {
                    return 0;
                }
                float disc = b * b - c;
                if (b > 0 || disc < 0)
                {
                    return -1;
                }
                return -b - (float)Math.Sqrt(disc);
            }
            float tMin = 0;
            float tMax = float.PositiveInfinity;
            float[] o = { origin.x, origin.y };
            float[] d = { dir.x, dir.y };
            float[] lo = { min.x, min.y };
            float[] hi = { max.x, max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return -1;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            return tMin <= tMax ? tMin : -1;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal bool live
        {
            get { return !destroyed && enabled && !gameObject.isPrefab && gameObject.activeInHierarchy; }
        }

        internal Vector2 worldCenter
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 p = transform.position;
                return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            }
        }

        // the solid pieces that may meet the area between min and max
        internal abstract IEnumerable<Shape> shapes(Vector2 min, Vector2 max);

        internal abstract Shape bounds { get; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Shape { circle = true, center = worldCenter, radius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
            }
        }

        internal override IEnumerable<Shape> shapes(Vector2 min, Vector2 max)
        {
            yield return bounds;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Shape bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Shape.box(worldCenter, new Vector2(size.x * s.x / 2, size.y * s.y / 2));
            }
        }

        internal override IEnumerable<Shape> shapes(Vector2 min, Vector2 max)
        {
            yield return bounds;
        }
    }

    // a unit box at each cell whose tile's colliderType is not None
    public class TilemapCollider2D : Collider2D
    {
        private Tilemaps.Tilemap map
        {
            get { return GetComponent<Tilemaps.Tilemap>(); }
        }

        internal static bool solid(Tilemaps.Tile tile)
        {
            // Every collider type other than None counts as a full unit cell here, so a Sprite
            // type does not follow the sprite's outline as it does in Unity.
            return tile != null && tile.colliderType != Tilemaps.Tile.ColliderType.None;
        }

        internal override Shape bounds
        {
            get
            {
                BoundsInt b = map.cellBounds;
                Vector3 o = transform.position;
                Vector2 min = new Vector2(o.x + b.position.x, o.y + b.position.y);
                Vector2 max = min + new Vector2(b.size.x, b.size.y);
                return Shape.box((min + max) / 2, (max - min) / 2);
            }
        }

        internal override IEnumerable<Shape> shapes(Vector2 min, Vector2 max)
        {
            Tilemaps.Tilemap tiles = map;
            if (tiles == null)
            {
                yield break;
            }
            Vector3 o = transform.position;
            int x0 = Mathf.FloorToInt(min.x - o.x), x1 = Mathf.FloorToInt(max.x - o.x);
            int y0 = Mathf.FloorToInt(min.y - o.y), y1 = Mathf.FloorToInt(max.y - o.y);
            for (int x = x0; x <= x1; x++)
            {
                for (int y = y0; y <= y1; y++)
                {
                    if (solid(tiles.GetTile<Tilemaps.Tile>(new Vector3Int(x, y, 0))))
                    {
                        yield return cell(x, y);
                    }
                }
            }
        }

        internal Shape cell(int x, int y)
        {
            Vector3 o = transform.position;
            // Cells are unit squares counted from the transform's position, with no grid cell
            // size, anchor or scale; Unity places tilemap cells by the grid's layout.
            return Shape.box(new Vector2(o.x + x + 0.5f, o.y + y + 0.5f), new Vector2(0.5f, 0.5f), ((long)x << 32) ^ (uint)y);
        }

        // steps through the cells along the ray
        internal float raycast(Vector2 origin, Vector2 dir, float distance, bool startInside, out Vector2 point)
        {
            point = Vector2.zero;
            Tilemaps.Tilemap tiles = map;
            float t0 = bounds.raycast(origin, dir);
            if (tiles == null || t0 < 0)
            {
                return -1;
            }
            Vector3 o = transform.position;
            Vector2 p = origin + dir * (t0 + 1e-4f) - new Vector2(o.x, o.y);
            int x = Mathf.FloorToInt(p.x), y = Mathf.FloorToInt(p.y);
            int stepX = dir.x > 0 ? 1 : -1, stepY = dir.y > 0 ? 1 : -1;
            float deltaX = Math.Abs(dir.x) < 1e-8f ? float.PositiveInfinity : 1 / Math.Abs(dir.x);
            float deltaY = Math.Abs(dir.y) < 1e-8f ? float.PositiveInfinity : 1 / Math.Abs(dir.y);
            float nextX = Math.Abs(dir.x) < 1e-8f ? float.PositiveInfinity : t0 + ((stepX > 0 ? x + 1 - p.x : p.x - x) * deltaX);
            float nextY = Math.Abs(dir.y) < 1e-8f ? float.PositiveInfinity : t0 + ((stepY > 0 ? y + 1 - p.y : p.y - y) * deltaY);
            float t = t0;
            BoundsInt b = tiles.cellBounds;
            while (t <= distance && x >= b.position.x - 1 && x <= b.position.x + b.size.x && y >= b.position.y - 1 && y <= b.position.y + b.size.y)
            {
                if (solid(tiles.GetTile<Tilemaps.Tile>(new Vector3Int(x, y, 0))) && (startInside || !cell(x, y).contains(origin)))
                {
                    point = origin + dir * t;
                    return t;
                }
                if (nextX < nextY)
                {
                    t = nextX;
                    nextX += deltaX;
                    x += stepX;
                }
                else
                {
                    t = nextY;
                    nextY += deltaY;
                    y += stepY;
                }
            }
            return -1;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesStartInColliders = true;

        private static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        private static HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(GameObject, GameObject)> contacts = new HashSet<(GameObject, GameObject)>();

        internal static void reset()
        {
            colliders.Clear();
            bodies.Clear();
            triggerPairs.Clear();
            contacts.Clear();
            queriesStartInColliders = true;
        }

        internal static void added(Component c)
        {
            if (c.gameObject.isPrefab)
            {
                return;
            }
            if (c is Collider2D col)
            {
                colliders.Add(col);
            }
            else if (c is Rigidbody2D body)
            {
                bodies.Add(body);
            }
        }

        private static List<Collider2D> liveColliders()
        {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.FindAll(c => c.live);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            // Colliders on every layer count here, Ignore Raycast included, and there is no layer
            // mask argument; Unity's default mask leaves that layer out.
            return overlapping(new Shape { circle = true, center = point, radius = radius });
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            Vector2 min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            return overlapping(Shape.box((min + max) / 2, (max - min) / 2));
        }

        private static Collider2D[] overlapping(Shape area)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in liveColliders())
            {
                if (touches(c, area, 0))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        private static bool touches(Collider2D c, Shape area, float margin)
        {
            foreach (Shape s in c.shapes(area.min - new Vector2(margin, margin), area.max + new Vector2(margin, margin)))
            {
                if (s.overlaps(area, margin))
                {
                    return true;
                }
            }
            return false;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D { distance = float.PositiveInfinity };
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero)
            {
                return new RaycastHit2D();
            }
            foreach (Collider2D c in liveColliders())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                float t;
                Vector2 point;
                if (c is TilemapCollider2D tiles)
                {
                    t = tiles.raycast(origin, dir, Math.Min(distance, best.distance), queriesStartInColliders, out point);
                }
                else
                {
                    Shape s = c.bounds;
                    if (!queriesStartInColliders && s.contains(origin))
                    {
                        continue;
                    }
                    t = s.raycast(origin, dir);
                    point = origin + dir * t;
                }
                if (t >= 0 && t <= distance && t < best.distance)
                {
                    best = new RaycastHit2D { collider = c, distance = t, point = point };
                }
            }
            return best.collider != null ? best : new RaycastHit2D();
        }

        private static List<Collider2D> solidsOf(Rigidbody2D body, List<Collider2D> all)
        {
            return all.FindAll(c => !c.isTrigger && c.attachedRigidbody == body);
        }

        // the pieces of solid colliders of other bodies or none that the body's solids overlap, with how far
        // their centres are from the body's
        private static Dictionary<(Collider2D, long), float> blockers(List<Collider2D> own, List<Collider2D> others)
        {
            Dictionary<(Collider2D, long), float> found = new Dictionary<(Collider2D, long), float>();
            foreach (Collider2D mine in own)
            {
                Shape m = mine.bounds;
                foreach (Collider2D other in others)
                {
                    foreach (Shape s in other.shapes(m.min, m.max))
                    {
                        if (s.overlaps(m))
                        {
                            found[(other, s.key)] = (s.center - m.center).magnitude;
                        }
                    }
                }
            }
            return found;
        }

        // what the body would run into: a solid it did not overlap, or one it overlapped and would go deeper into
        private static List<Collider2D> blocking(Dictionary<(Collider2D, long), float> before, Dictionary<(Collider2D, long), float> after)
        {
            List<Collider2D> hit = new List<Collider2D>();
            foreach (KeyValuePair<(Collider2D, long), float> piece in after)
            {
                if ((!before.TryGetValue(piece.Key, out float was) || piece.Value < was - 1e-5f) && !hit.Contains(piece.Key.Item1))
                {
                    hit.Add(piece.Key.Item1);
                }
            }
            return hit;
        }

        // moves the body along one axis in short steps, stopping at the first solid it would run into
        private static List<Collider2D> moveAxis(Rigidbody2D body, Vector2 delta, List<Collider2D> own, List<Collider2D> others)
        {
            List<Collider2D> hit = new List<Collider2D>();
            if (delta == Vector2.zero)
            {
                return hit;
            }
            Transform t = body.transform;
            Vector3 start = t.position;
            Dictionary<(Collider2D, long), float> before = blockers(own, others);
            int steps = (int)Math.Ceiling(delta.magnitude / 0.1f);
            float lo = 0, hi = 0;
            for (int k = 1; k <= steps && hit.Count == 0; k++)
            {
                lo = hi;
                hi = (float)k / steps;
                t.position = start + (Vector3)(delta * hi);
                hit = blocking(before, blockers(own, others));
            }
            if (hit.Count == 0)
            {
                return hit;
            }
            for (int i = 0; i < 10; i++)
            {
                float mid = (lo + hi) / 2;
                t.position = start + (Vector3)(delta * mid);
                if (blocking(before, blockers(own, others)).Count == 0)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            t.position = start + (Vector3)(delta * lo);
            return hit;
        }

        private static bool frozen(Rigidbody2D body)
        {
            // Only both position axes frozen stop a body here; FreezePositionX or FreezePositionY
            // alone has no effect in this stub, while Unity locks that single axis.
            return (body.constraints & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition;
        }

        // the solids of other bodies or of none that the body may meet on this move
        private static List<Collider2D> near(Rigidbody2D body, List<Collider2D> own, List<Collider2D> solids, Vector2 delta)
        {
            Shape reach = own[0].bounds;
            Vector2 margin = new Vector2(Math.Abs(delta.x) + 1, Math.Abs(delta.y) + 1);
            return solids.FindAll(c => c.attachedRigidbody != body && touches(c, Shape.box(reach.center, (reach.max - reach.min) / 2 + margin), 0));
        }

        // moves the body along one axis; bodies it runs into whose position is not frozen go on with it, sharing
        // the move by their masses, each stopping where it meets a solid; kept is the share of its velocity left
        private static List<Collider2D> push(Rigidbody2D body, Vector2 delta, List<Collider2D> own, List<Collider2D> others, List<Collider2D> solids, out float kept)
        {
            Vector3 start = body.transform.position;
            List<Collider2D> hit = moveAxis(body, delta, own, others);
            kept = hit.Count > 0 ? 0 : 1;
            List<Rigidbody2D> pushed = new List<Rigidbody2D>();
            float mass = body.mass;
            foreach (Collider2D c in hit)
            {
                Rigidbody2D other = c.attachedRigidbody;
                if (other != null && !frozen(other) && !pushed.Contains(other))
                {
                    pushed.Add(other);
                    mass += other.mass;
                }
            }
            if (pushed.Count == 0)
            {
                return hit;
            }
            Vector2 share = delta * (body.mass / mass);
            body.transform.position = start;
            foreach (Rigidbody2D other in pushed)
            {
                List<Collider2D> otherOwn = solidsOf(other, solids);
                moveAxis(other, share, otherOwn, near(other, otherOwn, solids, share));
            }
            kept = moveAxis(body, share, own, others).Count > 0 ? 0 : body.mass / mass;
            return hit;
        }

        private static (GameObject, GameObject) pair(GameObject a, GameObject b)
        {
            return a.instanceId < b.instanceId ? (a, b) : (b, a);
        }

        // One step: bodies move, then contacts and trigger overlaps send their messages.
        internal static void step(float dt)
        {
            List<Collider2D> all = liveColliders();
            List<Collider2D> solids = all.FindAll(c => !c.isTrigger);
            bodies.RemoveAll(b => b.destroyed);
            HashSet<(GameObject, GameObject)> newContacts = new HashSet<(GameObject, GameObject)>();
            List<KeyValuePair<Collision2D, GameObject>> collisions = new List<KeyValuePair<Collision2D, GameObject>>();
            foreach (Rigidbody2D body in bodies.ToArray())
            {
                if (body.destroyed || !body.gameObject.activeInHierarchy || body.gameObject.isPrefab)
                {
                    continue;
                }
                Vector2 velocity = body.velocity;
                // The move comes from velocity or MovePosition alone: no gravity or drag enters it
                // here, while Unity pulls dynamic bodies down by gravity each step.
                Vector2 delta = body.moveTarget.HasValue ? body.moveTarget.Value - body.position : velocity * dt;
                body.moveTarget = null;
                if (frozen(body))
                {
                    delta = Vector2.zero;
                }
                List<Collider2D> own = solidsOf(body, solids);
                if (own.Count == 0)
                {
                    body.transform.position += (Vector3)delta;
                    continue;
                }
                List<Collider2D> others = near(body, own, solids, delta);
                List<Collider2D> hit = push(body, new Vector2(delta.x, 0), own, others, solids, out float keptX);
                body.velocity = new Vector2(body.velocity.x * keptX, body.velocity.y);
                List<Collider2D> hitY = push(body, new Vector2(0, delta.y), own, others, solids, out float keptY);
                body.velocity = new Vector2(body.velocity.x, body.velocity.y * keptY);
                hit.AddRange(hitY);
                foreach (Collider2D mine in own)
                {
                    foreach (Collider2D other in others)
                    {
                        if (!hit.Contains(other) && touches(other, mine.bounds, 0.02f))
                        {
                            hit.Add(other);
                        }
                    }
                }
                foreach (Collider2D other in hit)
                {
                    (GameObject, GameObject) key = pair(body.gameObject, other.gameObject);
                    if (newContacts.Add(key) && !contacts.Contains(key))
                    {
                        Rigidbody2D otherBody = other.attachedRigidbody;
                        Vector2 otherVelocity = otherBody != null ? otherBody.velocity : Vector2.zero;
                        collisions.Add(new KeyValuePair<Collision2D, GameObject>(new Collision2D { gameObject = other.gameObject, relativeVelocity = velocity - otherVelocity }, body.gameObject));
                        collisions.Add(new KeyValuePair<Collision2D, GameObject>(new Collision2D { gameObject = body.gameObject, relativeVelocity = otherVelocity - velocity }, other.gameObject));
                    }
                }
            }
            contacts = newContacts;
            foreach (KeyValuePair<Collision2D, GameObject> c in collisions)
            {
                if (!c.Value.destroyed)
                {
                    // Only the enter message is sent in this stub; Unity also sends
                    // OnCollisionStay2D while contact lasts and OnCollisionExit2D when it ends.
                    Engine.sendToObject(c.Value, "OnCollisionEnter2D", c.Key);
                }
            }
            triggers(liveColliders());
        }

        private static void triggers(List<Collider2D> all)
        {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in all)
            {
                Rigidbody2D body = a.attachedRigidbody;
                if (body == null)
                {
                    continue;
                }
                Shape area = a.bounds;
                foreach (Collider2D b in all)
                {
                    if ((a.isTrigger || b.isTrigger) && b.attachedRigidbody != body && touches(b, area, 0))
                    {
                        now.Add(a.instanceId < b.instanceId ? (a, b) : (b, a));
                    }
                }
            }
            HashSet<(Collider2D, Collider2D)> before = triggerPairs;
            triggerPairs = now;
            foreach ((Collider2D a, Collider2D b) in before)
            {
                if (!now.Contains((a, b)))
                {
                    notify(a, b, "OnTriggerExit2D");
                }
            }
            // Enter and exit are sent but never OnTriggerStay2D, which Unity sends for each step
            // an overlap lasts.
            foreach ((Collider2D a, Collider2D b) in now)
            {
                if (!before.Contains((a, b)))
                {
                    notify(a, b, "OnTriggerEnter2D");
                }
            }
        }

        private static void notify(Collider2D a, Collider2D b, string message)
        {
            if (!a.destroyed && a.gameObject.activeInHierarchy)
            {
                Engine.sendToObject(a.gameObject, message, b);
            }
            if (!b.destroyed && b.gameObject.activeInHierarchy)
            {
                Engine.sendToObject(b.gameObject, message, a);
            }
        }
    }
}
