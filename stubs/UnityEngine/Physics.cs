// Part of the stand-in for the Unity engine: physics queries. Box colliders (3D and 2D) take their
// world box from their transform; Physics.Raycast hits the nearest enabled collider of an active
// object; Physics2D casts in the XY plane and sends OnTriggerEnter2D when two boxes start to
// overlap. No bodies move: the game only asks what is where.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _isTrigger;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }

        public Bounds bounds
        {
            get
            {
                Vector3 c, s;
                LocalBox(out c, out s);
                return WorldBox.Of(transform.localToWorldMatrix, c, s);
            }
        }

        internal abstract void LocalBox(out Vector3 center, out Vector3 size);

        // Distance along the (unit) world ray to where it enters the box; a ray starting inside misses.
        internal bool Cast(Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Vector3 c, s;
            LocalBox(out c, out s);
            Matrix4x4 m = transform.worldToLocalMatrix;
            Vector3 o = m.MultiplyPoint(origin);
            Vector3 d = m.MultiplyPoint(origin + direction) - o;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, cs = { c.x, c.y, c.z }, ss = { s.x, s.y, s.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = cs[i] - Mathf.Abs(ss[i]) * 0.5f, hi = cs[i] + Mathf.Abs(ss[i]) * 0.5f;
                if (Mathf.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < lo || os[i] > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - os[i]) / ds[i], t2 = (hi - os[i]) / ds[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            if (tMin > tMax || tMin < 0f)
                return false;
            distance = tMin;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 _center = Vector3.zero;
        [SerializeField] private Vector3 _size = Vector3.one;

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 size { get { return _size; } set { _size = value; } }

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = _center;
            size = _size;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = ray.direction.normalized;
            bool found = false;
            // Every enabled collider of an active object is tested whatever its layer, unlike
            // Unity, whose default raycast mask leaves out the Ignore Raycast layer.
            foreach (Collider c in Host.Live<Collider>())
            {
                float d;
                if (!c.enabled || !c.gameObject.activeInHierarchy || !c.Cast(ray.origin, dir, out d))
                    continue;
                if (!found || d < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = c, point = ray.origin + dir * d, distance = d };
                    found = true;
                }
            }
            return found;
        }
    }

    public abstract class Collider2D : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _isTrigger;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }

        // World box; only its x and y count for 2D queries.
        public Bounds bounds
        {
            get
            {
                Vector2 c, s;
                LocalRect(out c, out s);
                return WorldBox.Of(transform.localToWorldMatrix, c, new Vector3(s.x, s.y, 0f));
            }
        }

        internal abstract void LocalRect(out Vector2 center, out Vector2 size);

        internal void WorldRect(out Vector3 min, out Vector3 max)
        {
            Vector2 c, s;
            LocalRect(out c, out s);
            WorldBox.MinMax(transform.localToWorldMatrix, c, new Vector3(s.x, s.y, 0f), out min, out max);
        }

        internal bool IsLive { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// The rectangle is always centred on the object's origin in this stub, unlike Unity's
    /// BoxCollider2D, whose offset property can move it.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size { get { return _size; } set { _size = value; } }

        internal override void LocalRect(out Vector2 center, out Vector2 size)
        {
            center = new Vector2();
            size = _size;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        private static HashSet<long> touching = new HashSet<long>();

        // The first box along the ray in the XY plane (a ray starting inside a box hits it at once);
        // a zero direction finds a box over the origin. Ties go to the box nearest the viewer (lowest z).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            RaycastHit2D hit = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            float best = float.PositiveInfinity, bestZ = float.PositiveInfinity;
            // Boxes are tested whatever their layer, unlike Unity, whose default Physics2D.Raycast
            // mask leaves out the Ignore Raycast layer.
            foreach (Collider2D c in Host.Live<Collider2D>())
            {
                if (!c.IsLive)
                    continue;
                Vector3 min, max;
                c.WorldRect(out min, out max);
                float[] os = { origin.x, origin.y }, ds = { dir.x, dir.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
                float tMin = 0f, tMax = float.PositiveInfinity;
                for (int i = 0; i < 2; i++)
                {
                    if (Mathf.Abs(ds[i]) < 1e-8f)
                    {
                        if (os[i] < lo[i] || os[i] > hi[i])
                            tMin = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
                    tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                    tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                }
                if (tMin > tMax || float.IsInfinity(tMin) || tMin > best || (tMin == best && min.z >= bestZ))
                    continue;
                best = tMin;
                bestZ = min.z;
                hit = new RaycastHit2D { collider = c, point = origin + dir * tMin };
            }
            return hit;
        }

        // Called by the core once a frame: pairs of live boxes, one at least a trigger, that overlap
        // now and did not last frame each get OnTriggerEnter2D with the other collider.
        internal static void UpdateTriggers()
        {
            // No Rigidbody2D is needed here, unlike Unity, which sends 2D trigger messages only
            // when one of the pair has one; this pass sends only OnTriggerEnter2D, where Unity
            // also sends OnTriggerStay2D and OnTriggerExit2D.
            List<Collider2D> live = Host.Live<Collider2D>().Where(c => c.IsLive).ToList();
            Vector3[] mins = new Vector3[live.Count], maxs = new Vector3[live.Count];
            for (int i = 0; i < live.Count; i++)
                live[i].WorldRect(out mins[i], out maxs[i]);
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (!live[i].isTrigger && !live[j].isTrigger)
                        continue;
                    if (mins[i].x > maxs[j].x || mins[j].x > maxs[i].x || mins[i].y > maxs[j].y || mins[j].y > maxs[i].y)
                        continue;
                    int a = live[i].GetInstanceID(), b = live[j].GetInstanceID();
                    long key = ((long)System.Math.Min(a, b) << 32) | (uint)System.Math.Max(a, b);
                    now.Add(key);
                    if (!touching.Contains(key))
                        entered.Add(new KeyValuePair<Collider2D, Collider2D>(live[i], live[j]));
                }
            touching = now;
            foreach (var pair in entered)
            {
                pair.Key.gameObject.SendMessage("OnTriggerEnter2D", pair.Value, SendMessageOptions.DontRequireReceiver);
                pair.Value.gameObject.SendMessage("OnTriggerEnter2D", pair.Key, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
