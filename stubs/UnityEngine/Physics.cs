// Stand-in for Unity's physics: plain rigidbody motion and trigger events by overlapping bounds.
// Not the real engine: solid colliders do not touch each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8 }

    public class PhysicMaterial : Object { }

    public class Rigidbody : Component
    {
        internal Vector3 m_Force;
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Force += force / mass; break;
                case ForceMode.Acceleration: m_Force += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>
        /// The push runs from the explosion point (taken upwardsModifier lower) to the body and falls off linearly
        /// to zero at the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0, ForceMode mode = ForceMode.Force)
        {
            Vector3 position = transform.position;
            float distance = Vector3.Distance(position, explosionPosition);
            if (distance >= explosionRadius) return;
            Vector3 dir = (position - (explosionPosition - new Vector3(0, upwardsModifier, 0))).normalized;
            AddForce(dir * (explosionForce * (1 - distance / explosionRadius)), mode);
        }

        internal void Step(float dt)
        {
            Vector3 v = velocity + ((useGravity ? Physics.gravity : Vector3.zero) + m_Force) * dt;
            m_Force = Vector3.zero;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            velocity = v;
            transform.position += v * dt;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = center + Vector3.Scale(size / 2, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1));
                Vector3 p = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
        }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> s_Pairs = new HashSet<(Collider, Collider)>();
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        /// <summary>One step: bodies move, then trigger pairs get Enter, Stay and Exit.</summary>
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(step);
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled)
                .Select(c => { c.Bounds(out Vector3 min, out Vector3 max); return (c, min, max, body: c.attachedRigidbody); }).ToList();
            var current = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!colliders[i].c.isTrigger) continue;
                var a = colliders[i];
                foreach (var b in colliders)
                {
                    // Pairs where neither side has a Rigidbody still count here, while Unity sends
                    // trigger messages only when at least one of the two colliders has a
                    // Rigidbody.
                    if (b.c == a.c || (b.c.isTrigger && b.c.GetInstanceID() < a.c.GetInstanceID()) || (a.body != null && a.body == b.body)) continue;
                    if (a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z)
                        current.Add((a.c, b.c));
                }
            }
            foreach (var pair in current)
            {
                if (!s_Pairs.Contains(pair)) Notify(pair, "OnTriggerEnter");
                Notify(pair, "OnTriggerStay");
            }
            foreach (var pair in s_Pairs.Where(p => !current.Contains(p) && p.Item1 && p.Item2).ToList()) Notify(pair, "OnTriggerExit");
            s_Pairs.Clear();
            s_Pairs.UnionWith(current);
        }

        static void Notify((Collider, Collider) pair, string message)
        {
            foreach (MonoBehaviour mb in pair.Item1.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled) Engine.Send(mb, message, pair.Item2);
            foreach (MonoBehaviour mb in pair.Item2.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                if (mb.isActiveAndEnabled) Engine.Send(mb, message, pair.Item1);
        }
    }
}
