// Stands in for the Unity engine's 2D physics types: colliders, rigidbodies, contacts and queries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        // Layer names the project never declared get the next free user layer (8 and up), so the same name always has the same number.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for any name that is not defined in the project's tag manager,
            // while this stub gives -1 only for a null or empty name or once 32 names are taken.
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = s_Names.IndexOf(layerName);
            if (i >= 0) return i;
            if (s_Names.Count >= 32) return -1;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float friction { get; set; } = 0.4f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public Bounds bounds
        {
            get
            {
                var c = transform.TransformPoint(offset);
                var e = Extents();
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(e.x * 2f, e.y * 2f, 0f));
            }
        }
        internal virtual Vector2 Extents() => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Extents()
        {
            var s = transform.lossyScale;
            return new Vector2(Mathf.Abs(size.x * s.x) / 2f, Mathf.Abs(size.y * s.y) / 2f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal override Vector2 Extents() => new Vector2(WorldRadius, WorldRadius);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        /// <summary>
        /// angularVelocity and fixedAngle are stored but never read by Simulate, so bodies never
        /// rotate here, whereas Unity turns dynamic bodies under collisions and torque unless
        /// rotation is frozen.
        /// </summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool fixedAngle { get; set; }
        /// <summary>
        /// This setter moves the transform at once, whereas Unity moves the body and writes the
        /// transform only after the next physics step.
        /// </summary>
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
        internal Vector2 m_Force;
        internal Vector2? m_MoveTarget;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // An impulse here changes velocity even on a kinematic body, whereas Unity's AddForce
            // has no effect on a kinematic Rigidbody2D.
            if (mode == ForceMode2D.Impulse) velocity += force / mass; else m_Force += force;
        }
        public void MovePosition(Vector2 position) => m_MoveTarget = position;
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point, m_Normal;
        internal Collider2D m_Collider, m_OtherCollider;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public Collider2D collider => m_Collider;
        public Collider2D otherCollider => m_OtherCollider;
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];
        internal Vector2 m_RelativeVelocity;
        public Collider2D collider => m_Collider;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public ContactPoint2D[] contacts => m_Contacts;
        public Vector2 relativeVelocity => m_RelativeVelocity;
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point, m_Normal;
        internal float m_Distance, m_Fraction;
        public Collider2D collider => m_Collider;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public float distance => m_Distance;
        public float fraction => m_Fraction;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        const float Skin = 0.01f, Slop = 1e-4f, StepUp = 0.02f;
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        static readonly int[] s_Ignore = new int[32];
        static Dictionary<(int, int, bool), Pair> s_Pairs = new Dictionary<(int, int, bool), Pair>();

        class Shape { public Collider2D col; public Rigidbody2D rb; public bool circle, trigger; public int layer; public Vector2 c, h; }
        class Pair { public Collider2D a, b; public bool trigger; public Vector2 point, normal; }

        // Unity keeps this matrix in the project settings; the host sets it as the project had it.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_Ignore[layer1] |= 1 << layer2; s_Ignore[layer2] |= 1 << layer1; }
            else { s_Ignore[layer1] &= ~(1 << layer2); s_Ignore[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_Ignore[layer1] & (1 << layer2)) != 0;
        static bool Collides(Shape a, Shape b) => (s_Ignore[a.layer] & (1 << b.layer)) == 0;
        static bool Alive(Component c) => c && c.m_Active;
        static bool Dynamic(Rigidbody2D rb) => !(rb is null) && !rb.isKinematic;

        // The live colliders on the mask's layers; with a body list, also the live bodies and each collider's body.
        static List<Shape> Shapes(int mask, List<Rigidbody2D> bodies = null)
        {
            var list = new List<Shape>();
            var owners = new Dictionary<GameObject, Rigidbody2D>();
            foreach (var go in Scene.Objects())
                foreach (var comp in go.m_Components)
                {
                    if (comp is Rigidbody2D r && bodies != null && Alive(r)) { bodies.Add(r); owners[go] = r; }
                    if (comp is Collider2D col && (mask & (1 << go.layer)) != 0 && Alive(col))
                        list.Add(new Shape { col = col, circle = col is CircleCollider2D, trigger = col.isTrigger, layer = go.layer, c = col.transform.TransformPoint(col.offset), h = col.Extents() });
                }
            if (owners.Count > 0)
                foreach (var s in list)
                    for (var t = s.col.transform; t != null && s.rb is null; t = t.parent) owners.TryGetValue(t.gameObject, out s.rb);
            return list;
        }

        // One fixed step of the simulation; called by EngineLoop after FixedUpdate.
        internal static void Simulate(float dt)
        {
            var bodies = new List<Rigidbody2D>();
            var shapes = Shapes(AllLayers, bodies).OrderBy(s => s.rb is null).ToList();
            var solids = shapes.Where(s => !s.trigger).ToList();
            var normals = new Dictionary<(Collider2D, Collider2D), Vector2>();
            foreach (var rb in bodies.OrderBy(b => !b.isKinematic))
            {
                var own = solids.Where(s => s.rb == (object)rb).ToList();
                var t = rb.transform;
                Vector2 start = t.position, pos = start;
                if (rb.m_MoveTarget.HasValue)
                {
                    Shift(own, ref pos, rb.m_MoveTarget.Value - pos);
                    if (!rb.isKinematic) Resolve(rb, own, solids, ref pos, Vector2.zero, normals);
                }
                else if (rb.isKinematic) Shift(own, ref pos, rb.velocity * dt);
                else
                {
                    rb.velocity = (rb.velocity + (gravity * rb.gravityScale + rb.m_Force / rb.mass) * dt) / (1f + dt * rb.drag);
                    var d = rb.velocity * dt;
                    Shift(own, ref pos, new Vector2(d.x, 0f));
                    Resolve(rb, own, solids, ref pos, new Vector2(d.x, 0f), normals);
                    Shift(own, ref pos, new Vector2(0f, d.y));
                    Resolve(rb, own, solids, ref pos, new Vector2(0f, d.y), normals);
                }
                rb.m_Force = Vector2.zero; rb.m_MoveTarget = null;
                if (pos != start) t.position = new Vector3(pos.x, pos.y, t.position.z);
            }
            Contacts(shapes, normals);
        }

        static void Shift(List<Shape> own, ref Vector2 pos, Vector2 d)
        {
            pos += d;
            foreach (var s in own) s.c += d;
        }

        // Pushes a dynamic body out of the solids it overlaps: along the axis it just moved on when that move made the
        // overlap (stepping up ledges lower than StepUp), else along the least penetration; the velocity into the normal goes.
        static void Resolve(Rigidbody2D rb, List<Shape> own, List<Shape> solids, ref Vector2 pos, Vector2 delta, Dictionary<(Collider2D, Collider2D), Vector2> normals)
        {
            foreach (var s in own)
                foreach (var o in solids)
                {
                    if (o.rb == (object)rb || !Collides(s, o) || !Overlap(s, o, 0f, out var n, out var depth) || depth <= Slop) continue;
                    if (!s.circle && !o.circle && delta != Vector2.zero)
                    {
                        s.c -= delta;
                        bool before = Overlap(s, o, 0f, out _, out var d0) && d0 > Slop;
                        s.c += delta;
                        if (!before)
                        {
                            float ox = s.h.x + o.h.x - Mathf.Abs(s.c.x - o.c.x), oy = s.h.y + o.h.y - Mathf.Abs(s.c.y - o.c.y);
                            if (delta.x != 0f && oy <= StepUp && s.c.y > o.c.y) { n = Vector2.up; depth = oy; }
                            else if (delta.x != 0f) { n = new Vector2(-Mathf.Sign(delta.x), 0f); depth = ox; }
                            else { n = new Vector2(0f, -Mathf.Sign(delta.y)); depth = oy; }
                        }
                    }
                    Shift(own, ref pos, n * depth);
                    normals[(s.col, o.col)] = n;
                    var ov = !(o.rb is null) ? o.rb.velocity : Vector2.zero;
                    float vn = Vector2.Dot(rb.velocity - ov, n);
                    if (vn >= 0f) continue;
                    if (Dynamic(o.rb))
                    {
                        float j = -vn / (1f / rb.mass + 1f / o.rb.mass);
                        rb.velocity += n * (j / rb.mass);
                        o.rb.velocity -= n * (j / o.rb.mass);
                    }
                    else rb.velocity -= n * vn;
                }
        }

        // Pairs touching now against the last step: Enter / Stay now, Exit for pairs that parted while both colliders live on.
        static void Contacts(List<Shape> shapes, Dictionary<(Collider2D, Collider2D), Vector2> normals)
        {
            var now = new Dictionary<(int, int, bool), Pair>();
            for (int i = 0; i < shapes.Count && !(shapes[i].rb is null); i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    bool trig = a.trigger || b.trigger;
                    if (a.rb == (object)b.rb || !Collides(a, b) || (!trig && !Dynamic(a.rb) && !Dynamic(b.rb))) continue;
                    if (!Overlap(a, b, trig ? 0f : Skin, out var n, out var depth) || (trig && depth <= 0f)) continue;
                    if (!trig && normals.TryGetValue((a.col, b.col), out var rn)) n = rn;
                    else if (!trig && normals.TryGetValue((b.col, a.col), out rn)) n = -rn;
                    if (a.col.GetInstanceID() > b.col.GetInstanceID()) { (a, b) = (b, a); n = -n; }
                    now[(a.col.GetInstanceID(), b.col.GetInstanceID(), trig)] = new Pair { a = a.col, b = b.col, trigger = trig, normal = n, point = Point(a, b) };
                }
            var events = now.Select(p => (p.Value, s_Pairs.ContainsKey(p.Key) ? "Stay" : "Enter")).ToList();
            // Unity by default (Physics2D.callbacksOnDisable) also sends the Exit message when a
            // collider is disabled or destroyed, while here a pair with a dead collider is dropped
            // without any message.
            events.AddRange(s_Pairs.Where(p => !now.ContainsKey(p.Key) && Alive(p.Value.a) && Alive(p.Value.b)).Select(p => (p.Value, "Exit")));
            s_Pairs = now;
            foreach (var (p, phase) in events)
            {
                string message = (p.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
                Send(p, p.a, p.b, p.normal, message);
                Send(p, p.b, p.a, -p.normal, message);
            }
        }

        // The message goes to the collider's object and to its rigidbody's object when that is another one.
        static void Send(Pair p, Collider2D self, Collider2D other, Vector2 normal, string message)
        {
            if (!Alive(self)) return;
            var rb = self.attachedRigidbody;
            object arg = other;
            if (!p.trigger)
            {
                var orb = other.attachedRigidbody;
                arg = new Collision2D
                {
                    m_Collider = other,
                    m_Contacts = new[] { new ContactPoint2D { m_Point = p.point, m_Normal = normal, m_Collider = other, m_OtherCollider = self } },
                    m_RelativeVelocity = (orb ? orb.velocity : Vector2.zero) - (rb ? rb.velocity : Vector2.zero)
                };
            }
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (rb && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Vector2 Point(Shape a, Shape b) => new Vector2(
            (Mathf.Max(a.c.x - a.h.x, b.c.x - b.h.x) + Mathf.Min(a.c.x + a.h.x, b.c.x + b.h.x)) / 2f,
            (Mathf.Max(a.c.y - a.h.y, b.c.y - b.h.y) + Mathf.Min(a.c.y + a.h.y, b.c.y + b.h.y)) / 2f);

        // Penetration depth of a into b (negative: the gap) and the normal from b towards a; true within skin.
        static bool Overlap(Shape a, Shape b, float skin, out Vector2 n, out float depth)
        {
            if (a.circle && b.circle)
            {
                var d = a.c - b.c; float m = d.magnitude;
                depth = a.h.x + b.h.x - m; n = m > 1e-6f ? d / m : Vector2.up;
            }
            else if (a.circle || b.circle)
            {
                Shape c = a.circle ? a : b, box = a.circle ? b : a;
                var p = new Vector2(Mathf.Clamp(c.c.x, box.c.x - box.h.x, box.c.x + box.h.x), Mathf.Clamp(c.c.y, box.c.y - box.h.y, box.c.y + box.h.y));
                var d = c.c - p; float m = d.magnitude;
                if (m > 1e-6f) { n = d / m; depth = c.h.x - m; }
                else BoxBox(c, box, skin, out n, out depth);
                if (!a.circle) n = -n;
            }
            else return BoxBox(a, b, skin, out n, out depth);
            return depth > -skin;
        }
        // Corners within skin count as the top or bottom face, so flush boxes in a row carry a body without side contacts.
        static bool BoxBox(Shape a, Shape b, float skin, out Vector2 n, out float depth)
        {
            float dx = a.c.x - b.c.x, dy = a.c.y - b.c.y, ox = a.h.x + b.h.x - Mathf.Abs(dx), oy = a.h.y + b.h.y - Mathf.Abs(dy);
            if (ox < oy - Skin) { n = new Vector2(Mathf.Sign(dx), 0f); depth = ox; }
            else { n = new Vector2(0f, Mathf.Sign(dy)); depth = oy; }
            return Mathf.Min(ox, oy) > -skin;
        }

        // Distance along the unit ray to the shape's surface; a ray starting inside hits at 0 facing back.
        static bool Ray(Shape s, Vector2 o, Vector2 d, out float t, out Vector2 n)
        {
            t = 0f; n = -d;
            if (s.circle)
            {
                var m = o - s.c; float r = s.h.x, b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - r * r;
                if (c <= 0f) return true;
                float disc = b * b - c;
                if (b > 0f || disc < 0f) return false;
                t = -b - Mathf.Sqrt(disc); n = (o + d * t - s.c) / r;
                return true;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, c = i == 0 ? s.c.x : s.c.y, h = i == 0 ? s.h.x : s.h.y;
                if (Mathf.Abs(di) < 1e-9f) { if (oi < c - h || oi > c + h) return false; continue; }
                float t1 = (c - h - oi) / di, t2 = (c + h - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; n = i == 0 ? new Vector2(-Mathf.Sign(di), 0f) : new Vector2(0f, -Mathf.Sign(di)); }
                tmax = Mathf.Min(tmax, t2);
            }
            if (tmin > tmax || tmax < 0f) return false;
            if (tmin < 0f) { n = -d; return true; }
            t = tmin;
            return true;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var s in Shapes(layerMask))
                if (Ray(s, origin, d, out var t, out var n) && t <= distance)
                    hits.Add(new RaycastHit2D { m_Collider = s.col, m_Point = origin + d * t, m_Normal = n, m_Distance = t, m_Fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance });
            return hits.OrderBy(h => h.m_Distance).ToArray();
        }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers) =>
            Overlapping(new Shape { c = (pointA + pointB) / 2f, h = new Vector2(Mathf.Abs(pointB.x - pointA.x), Mathf.Abs(pointB.y - pointA.y)) / 2f }, layerMask);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Overlapping(new Shape { c = point, h = new Vector2(radius, radius), circle = true }, layerMask);
        static Collider2D[] Overlapping(Shape q, int mask) =>
            Shapes(mask).Where(s => Overlap(s, q, 0f, out _, out var depth) && depth >= 0f).Select(s => s.col).ToArray();
    }
}
