// Stands in for the Unity engine: box-collider triggers and Rigidbody torque, stepped with
// FixedUpdate.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Boxes are compared as axis-aligned, ignoring rotation, unlike Unity's oriented box
        /// colliders.
        /// </summary>
        internal bool Overlaps(BoxCollider other)
        {
            Vector3 a = transform.position + center, b = other.transform.position + other.center;
            Vector3 ea = Vector3.Scale(size, transform.lossyScale) / 2f, eb = Vector3.Scale(other.size, other.transform.lossyScale) / 2f;
            return Mathf.Abs(a.x - b.x) <= ea.x + eb.x && Mathf.Abs(a.y - b.y) <= ea.y + eb.y && Mathf.Abs(a.z - b.z) <= ea.z + eb.z;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 pendingAcceleration;

        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>Only ForceMode.Acceleration is used: the torque, in local axes, is an angular acceleration.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // The mode is ignored: every torque is taken as an angular acceleration, whatever
            // ForceMode is passed.
            pendingAcceleration += transform.rotation * torque;
        }

        internal void Step(float dt)
        {
            Vector3 velocity = angularVelocity + pendingAcceleration * dt;
            pendingAcceleration = Vector3.zero;
            angularVelocity = velocity.magnitude > maxAngularVelocity ? velocity.normalized * maxAngularVelocity : velocity;
        }
    }

    internal static class Physics
    {
        static HashSet<KeyValuePair<BoxCollider, BoxCollider>> touching = new HashSet<KeyValuePair<BoxCollider, BoxCollider>>();

        internal static void Step(float dt)
        {
            List<GameObject> active = World.gameObjects.Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody body in active.SelectMany(g => g.GetComponents<Rigidbody>())) body.Step(dt);

            List<BoxCollider> boxes = active.SelectMany(g => g.GetComponents<BoxCollider>()).Where(b => b.enabled).ToList();
            var now = new HashSet<KeyValuePair<BoxCollider, BoxCollider>>();
            // No Rigidbody is needed here, unlike Unity, which sends trigger messages only when
            // one of the two objects has one.
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && boxes[i].gameObject != boxes[j].gameObject && boxes[i].Overlaps(boxes[j]))
                        now.Add(new KeyValuePair<BoxCollider, BoxCollider>(boxes[i], boxes[j]));

            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair, "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Key && p.Value).ToList()) Send(pair, "OnTriggerExit");
            touching = now;
        }

        static void Send(KeyValuePair<BoxCollider, BoxCollider> pair, string message)
        {
            foreach (MonoBehaviour b in pair.Key.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled) World.Call(b, message, pair.Value);
            foreach (MonoBehaviour b in pair.Value.GetComponents<MonoBehaviour>()) if (b.isActiveAndEnabled) World.Call(b, message, pair.Key);
        }
    }
}
