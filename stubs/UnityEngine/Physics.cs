// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and the trigger check (no simulation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Detects trigger overlaps only, with no simulation or collision response. Each Run gathers
    /// the live colliders and their rigidbodies, rejects pairs whose cached bounding spheres are
    /// apart, tests the sphere and box shapes, and sends OnTriggerEnter once for each pair that
    /// began touching. Unity does this in its fixed physics step, but here it happens once per
    /// frame after the Updates, and no stay or exit messages are sent.
    /// </summary>
    public class Collider : Component
    {
        private bool isEnabled = true;
        internal int id = ++TriggerCheck.nextId;

        public bool isTrigger { get; set; }

        private Rigidbody body;
        private int bodyVersion = -1;

        public Rigidbody attachedRigidbody
        {
            get
            {
                if (bodyVersion != Scene.version)
                {
                    body = null;
                    for (Transform t = transform; !ReferenceEquals(t, null) && ReferenceEquals(body, null); t = t.parentTransform)
                    {
                        body = t.gameObject.GetComponent<Rigidbody>();
                    }
                    bodyVersion = Scene.version;
                }
                return body;
            }
        }

        internal override void ResetCopy()
        {
            id = ++TriggerCheck.nextId;
            bodyVersion = -1;
            boundsStamp = -1;
        }

        // The bounding sphere, kept until the transform's world values or the shape change.
        private int boundsStamp = -1;
        private Vector3 boundsCentre;
        private float boundsRadius;

        internal void CachedBounds(out Vector3 centre, out float radius)
        {
            Transform t = transform;
            t.Refresh();
            if (boundsStamp != t.stamp)
            {
                Bounds(out boundsCentre, out boundsRadius);
                boundsStamp = t.stamp;
            }
            centre = boundsCentre;
            radius = boundsRadius;
        }

        internal void ShapeChanged() { boundsStamp = -1; }

        internal bool IsLive { get { return !destroyed && isEnabled && !owner.isAsset && owner.activeInHierarchy; } }

        // World centre and radius of a sphere holding the whole collider.
        internal virtual void Bounds(out Vector3 centre, out float radius)
        {
            centre = transform.position;
            radius = 0f;
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 boxCenter = Vector3.zero;
        private Vector3 boxSize = Vector3.one;

        public Vector3 center
        {
            get { return boxCenter; }
            set { boxCenter = value; ShapeChanged(); }
        }

        public Vector3 size
        {
            get { return boxSize; }
            set { boxSize = value; ShapeChanged(); }
        }

        internal override void Bounds(out Vector3 centre, out float radius)
        {
            centre = transform.TransformPoint(center);
            radius = Vector3.Scale(size * 0.5f, TriggerCheck.Abs(transform.lossyScale)).magnitude;
        }

        // The point of the box nearest to p (clamped in box space).
        internal Vector3 Closest(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            Vector3 h = TriggerCheck.Abs(size) * 0.5f;
            Vector3 c = new Vector3(
                Mathf.Clamp(local.x, center.x - h.x, center.x + h.x),
                Mathf.Clamp(local.y, center.y - h.y, center.y + h.y),
                Mathf.Clamp(local.z, center.z - h.z, center.z + h.z));
            return transform.TransformPoint(c);
        }
    }

    public class SphereCollider : Collider
    {
        private Vector3 sphereCenter = Vector3.zero;
        private float sphereRadius = 0.5f;

        public Vector3 center
        {
            get { return sphereCenter; }
            set { sphereCenter = value; ShapeChanged(); }
        }

        public float radius
        {
            get { return sphereRadius; }
            set { sphereRadius = value; ShapeChanged(); }
        }

        internal override void Bounds(out Vector3 centre, out float r)
        {
            centre = transform.TransformPoint(center);
            Vector3 s = TriggerCheck.Abs(transform.lossyScale);
            r = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z));
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    internal static class TriggerCheck
    {
        internal static int nextId;
        private static HashSet<long> touching = new HashSet<long>();
        private static HashSet<long> nowTouching = new HashSet<long>();
        private static Entry[] live = new Entry[64];
        private static readonly List<Collider> enters = new List<Collider>();

        // A live collider with its rigidbody and world bounding sphere for this check.
        private struct Entry
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 centre;
            public float radius;
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        // Run by the frame loop after the Updates: sends OnTriggerEnter for pairs that began to overlap.
        internal static void Run()
        {
            Scene.Compact();
            int count = 0;
            bool anyBody = false;
            foreach (Collider c in Scene.colliders)
            {
                if (!c.IsLive)
                {
                    continue;
                }
                if (count == live.Length)
                {
                    Array.Resize(ref live, count * 2);
                }
                live[count].collider = c;
                live[count].body = c.attachedRigidbody;
                anyBody |= !ReferenceEquals(live[count].body, null);
                count++;
            }
            nowTouching.Clear();
            enters.Clear();
            if (anyBody)
            {
                for (int i = 0; i < count; i++)
                {
                    live[i].collider.CachedBounds(out live[i].centre, out live[i].radius);
                }
                for (int i = 0; i < count; i++)
                {
                    if (!ReferenceEquals(live[i].body, null))
                    {
                        Pairs(i, count);
                    }
                }
            }
            HashSet<long> swap = touching;
            touching = nowTouching;
            nowTouching = swap;
            for (int k = 0; k < enters.Count; k += 2)
            {
                Send(enters[k], enters[k + 1]);
                Send(enters[k + 1], enters[k]);
            }
            Array.Clear(live, 0, count);
        }

        // Tests collider i (under a rigidbody) against the others; a pair of two such colliders is tested once.
        private static void Pairs(int i, int count)
        {
            Collider a = live[i].collider;
            for (int j = 0; j < count; j++)
            {
                Rigidbody bj = live[j].body;
                if (j == i || (!ReferenceEquals(bj, null) && j < i) || ReferenceEquals(bj, live[i].body))
                {
                    continue;
                }
                Collider b = live[j].collider;
                if (!a.isTrigger && !b.isTrigger)
                {
                    continue;
                }
                float reach = live[i].radius + live[j].radius;
                if ((live[i].centre - live[j].centre).sqrMagnitude > reach * reach || !Overlap(i, j))
                {
                    continue;
                }
                long key = a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;
                nowTouching.Add(key);
                if (!touching.Contains(key))
                {
                    enters.Add(a);
                    enters.Add(b);
                }
            }
        }

        // Called when the bounding spheres meet: sphere/sphere is then exact; a sphere (or the
        // bounding sphere of box i) is tested against the other box.
        private static bool Overlap(int i, int j)
        {
            bool si = live[i].collider is SphereCollider;
            bool sj = live[j].collider is SphereCollider;
            if (si && sj)
            {
                return true;
            }
            // Two boxes are not tested exactly as in Unity: the first box is reduced to its
            // bounding sphere, so a pair can count as overlapping when the boxes themselves are
            // still apart.
            int s = si || !sj ? i : j;
            BoxCollider box = live[s == i ? j : i].collider as BoxCollider;
            if (box == null)
            {
                return false;
            }
            Vector3 nearest = box.Closest(live[s].centre);
            return (nearest - live[s].centre).sqrMagnitude <= live[s].radius * live[s].radius;
        }

        private static void Send(Collider self, Collider other)
        {
            if (Object.IsNull(self) || Object.IsNull(self.gameObject))
            {
                return;
            }
            Deliver(self.gameObject, other);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                Deliver(rb.gameObject, other);
            }
        }

        private static void Deliver(GameObject go, Collider other)
        {
            object[] args = new object[] { other };
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    mb.Call(Messages.Of(mb.GetType()).OnTriggerEnter, args);
                }
            }
        }
    }
}
