// Stand-in of the Unity engine, not the engine itself: plain physics of boxes along the world axes,
// one step a frame, with only what the scripts in src/, the example and the tests call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public class Collider : Component
    {
        public PhysicMaterial material;
    }

    // A box around its object's position, along the world axes.
    public class BoxCollider : Collider
    {
        /// <summary>
        /// The box is centred on the position, keeps its size whatever the rotation, and has no
        /// centre offset, unlike Unity's BoxCollider, which turns and scales with its transform.
        /// </summary>
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public float distance;
        public Transform transform;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1, drag;

        // Torque in the body's own axes, acting over one step; mass stands in for inertia.
        public void AddRelativeTorque(Vector3 torque) => angularVelocity += transform.rotation * torque * (Time.deltaTime / mass);
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Every active collider that the ray crosses from its origin on.
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            var hits = new List<RaycastHit>();
            foreach (BoxCollider c in Engine.Live<BoxCollider>())
            {
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int k = 0; k < 3; k++)
                {
                    float o = ray.origin[k] - c.transform.position[k], h = c.size[k] / 2;
                    float t1 = (-h - o) / ray.direction[k], t2 = (h - o) / ray.direction[k];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                if (near >= 0 && near <= far) hits.Add(new RaycastHit { distance = near, transform = c.transform });
            }
            return hits.ToArray();
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody b in Engine.Live<Rigidbody>())
            {
                b.velocity = (b.velocity + gravity * dt) * Mathf.Max(0, 1 - b.drag * dt);
                b.transform.position += b.velocity * dt;
                float turn = b.angularVelocity.magnitude * dt;
                if (turn > 0) b.transform.rotation = Quaternion.Axis(b.angularVelocity, turn) * b.transform.rotation;
            }

            List<BoxCollider> boxes = Engine.Live<BoxCollider>();
            Rigidbody[] bodies = boxes.Select(c => c.GetComponent<Rigidbody>()).ToArray();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (bodies[i] || bodies[j]) Contact(boxes[i], boxes[j], bodies[i], bodies[j], now);
            foreach (var (a, b) in touching)
                if (!now.Contains((a, b)) && boxes.Contains(a) && boxes.Contains(b))
                {
                    Tell(a, "OnCollisionExit", b, new Vector3());
                    Tell(b, "OnCollisionExit", a, new Vector3());
                }
            touching = now;
        }

        // Boxes that overlap, or lie within 0.01 of each other, touch: they are pushed apart along the
        // axis of least overlap, and their velocity into each other is stopped or reflected.
        static void Contact(BoxCollider a, BoxCollider b, Rigidbody ra, Rigidbody rb, HashSet<(BoxCollider, BoxCollider)> now)
        {
            Vector3 d = b.transform.position - a.transform.position;
            int k = 0;
            float gap = float.NegativeInfinity;
            for (int i = 0; i < 3; i++)
            {
                float g = Mathf.Abs(d[i]) - (a.size[i] + b.size[i]) / 2;
                if (g > gap) { gap = g; k = i; }
            }
            if (gap > 0.01f) return;
            now.Add((a, b));

            var n = new Vector3(k == 0 ? 1 : 0, k == 1 ? 1 : 0, k == 2 ? 1 : 0) * (d[k] < 0 ? -1 : 1);
            float ia = ra ? 1 / ra.mass : 0, ib = rb ? 1 / rb.mass : 0;
            Vector3 relative = (ra ? ra.velocity : new Vector3()) - (rb ? rb.velocity : new Vector3());
            if (gap < 0)
            {
                if (ra) a.transform.position += n * (gap * ia / (ia + ib));
                if (rb) b.transform.position -= n * (gap * ib / (ia + ib));
            }
            float closing = Vector3.Dot(relative, n);
            if (closing > 0)
            {
                // Bounciness combines by taking the larger value, unlike Unity, whose default for
                // a PhysicMaterial is their average.
                float bounce = Mathf.Max(a.material ? a.material.bounciness : 0, b.material ? b.material.bounciness : 0);
                float impulse = (1 + bounce) * closing / (ia + ib);
                if (ra) ra.velocity -= n * (impulse * ia);
                if (rb) rb.velocity += n * (impulse * ib);
            }
            if (touching.Contains((a, b))) return;
            Tell(a, "OnCollisionEnter", b, relative);
            Tell(b, "OnCollisionEnter", a, -relative);
        }

        static void Tell(Collider self, string message, Collider other, Vector3 relative)
        {
            var collision = new Collision { relativeVelocity = relative, collider = other };
            foreach (MonoBehaviour m in self.gameObject.parts.OfType<MonoBehaviour>().ToList()) Engine.Send(m, message, collision);
        }
    }
}
