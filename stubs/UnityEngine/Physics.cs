// Stand-in for the Unity engine (not the engine itself): colliders, raycasts, overlap checks and the
// trigger messages, computed from the transforms every time they are asked for.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// Only the built-in layer names are known here, so a layer name defined in the project's
        /// Tag Manager gives -1, whereas Unity returns that layer's index.
        /// </summary>
        public static int NameToLayer(string layerName) => System.Array.IndexOf(builtInLayers, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// The transform of the collider that was hit; Unity gives the attached Rigidbody's
        /// transform when there is one, and the collider's only otherwise.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;

        public abstract Bounds bounds { get; }

        internal abstract bool Contains(Vector3 point);

        /// <summary>The nearest entry point along a unit direction, or false.</summary>
        internal abstract bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit);

        internal float MaxScale => Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Max(Mathf.Abs(transform.lossyScale.y), Mathf.Abs(transform.lossyScale.z)));

        internal RaycastHit Hit(Vector3 origin, Vector3 direction, float distance, Vector3 normal, int triangle = -1) =>
            new RaycastHit { point = origin + direction * distance, normal = normal.normalized, distance = distance, collider = this, triangleIndex = triangle };

        internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
        {
            var offset = origin - center;
            float b = Vector3.Dot(offset, direction);
            float c = offset.sqrMagnitude - radius * radius;
            float discriminant = b * b - c;
            distance = -b - Mathf.Sqrt(Mathf.Max(discriminant, 0));
            return discriminant >= 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 ToLocal(Vector3 point) => transform.InverseTransformPoint(point) - center;

        public override Bounds bounds
        {
            get
            {
                var result = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    result.Encapsulate(transform.TransformPoint(center + Vector3.Scale(corner, size)));
                }
                return result;
            }
        }

        internal override bool Contains(Vector3 point)
        {
            var local = ToLocal(point);
            return Mathf.Abs(local.x) < size.x * 0.5f && Mathf.Abs(local.y) < size.y * 0.5f && Mathf.Abs(local.z) < size.z * 0.5f;
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var start = ToLocal(origin);
            var delta = ToLocal(origin + direction) - start;
            float enter = 0, exit = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] * 0.5f;
                if (Mathf.Abs(delta[i]) < 1e-9f)
                {
                    if (Mathf.Abs(start[i]) > half)
                        return false;
                    continue;
                }
                float t1 = (-half - start[i]) / delta[i], t2 = (half - start[i]) / delta[i];
                if (t1 > t2)
                    (t1, t2) = (t2, t1);
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                }
                exit = Mathf.Min(exit, t2);
                if (enter > exit)
                    return false;
            }
            if (axis < 0)
                return false;
            var localNormal = Vector3.zero;
            localNormal[axis] = -Mathf.Sign(delta[axis]);
            var scale = transform.lossyScale;
            var normal = transform.rotation * new Vector3(localNormal.x / scale.x, localNormal.y / scale.y, localNormal.z / scale.z);
            hit = Hit(origin, direction, enter, normal);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        Vector3 WorldCenter => transform.TransformPoint(center);
        float WorldRadius => radius * MaxScale;

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * WorldRadius * 2);

        internal override bool Contains(Vector3 point) => (point - WorldCenter).sqrMagnitude < WorldRadius * WorldRadius;

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (!RaySphere(origin, direction, WorldCenter, WorldRadius, out float distance) || distance > maxDistance)
                return false;
            hit = Hit(origin, direction, distance, origin + direction * distance - WorldCenter);
            return true;
        }
    }

    /// <summary>Upright along the transform's up axis.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        float WorldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.z));

        void Segment(out Vector3 bottom, out Vector3 top)
        {
            float half = Mathf.Max(0, height * 0.5f * Mathf.Abs(transform.lossyScale.y) - WorldRadius);
            var middle = transform.TransformPoint(center);
            bottom = middle - transform.up * half;
            top = middle + transform.up * half;
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out var bottom, out var top);
                var result = new Bounds(bottom, Vector3.one * WorldRadius * 2);
                result.Encapsulate(top - Vector3.one * WorldRadius);
                result.Encapsulate(top + Vector3.one * WorldRadius);
                return result;
            }
        }

        internal override bool Contains(Vector3 point)
        {
            Segment(out var bottom, out var top);
            return (point - Physics.ClosestOnSegment(point, bottom, top)).sqrMagnitude < WorldRadius * WorldRadius;
        }

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Segment(out var bottom, out var top);
            float r = WorldRadius, best = float.MaxValue;
            var normal = Vector3.zero;
            foreach (var end in new[] { bottom, top })
            {
                if (RaySphere(origin, direction, end, r, out float t) && t < best)
                {
                    best = t;
                    normal = origin + direction * t - end;
                }
            }
            var axis = top - bottom;
            float length = axis.magnitude;
            if (length > 1e-6f)
            {
                axis /= length;
                var flatDirection = direction - axis * Vector3.Dot(direction, axis);
                var flatOffset = origin - bottom - axis * Vector3.Dot(origin - bottom, axis);
                float a = flatDirection.sqrMagnitude, b = Vector3.Dot(flatOffset, flatDirection), c = flatOffset.sqrMagnitude - r * r;
                if (a > 1e-12f && b * b - a * c >= 0)
                {
                    float t = (-b - Mathf.Sqrt(b * b - a * c)) / a;
                    float along = Vector3.Dot(origin + direction * t - bottom, axis);
                    if (t >= 0 && t < best && along >= 0 && along <= length)
                    {
                        best = t;
                        normal = flatOffset + flatDirection * t;
                    }
                }
            }
            if (best > maxDistance)
                return false;
            hit = Hit(origin, direction, best, normal);
            return true;
        }
    }

    /// <summary>Hit on its triangles' front faces, reporting the triangle's index.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        IEnumerable<(Vector3 a, Vector3 b, Vector3 c, int index)> Triangles()
        {
            var vertices = sharedMesh.vertices.Select(v => transform.TransformPoint(v)).ToArray();
            var triangles = sharedMesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
                yield return (vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]], i / 3);
        }

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null || sharedMesh.vertices.Length == 0)
                    return new Bounds(transform.position, Vector3.zero);
                var result = new Bounds(transform.TransformPoint(sharedMesh.vertices[0]), Vector3.zero);
                foreach (var vertex in sharedMesh.vertices)
                    result.Encapsulate(transform.TransformPoint(vertex));
                return result;
            }
        }

        internal override bool Contains(Vector3 point) => false;

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            float best = maxDistance;
            bool found = false;
            if (sharedMesh == null)
                return false;
            foreach (var (a, b, c, index) in Triangles())
            {
                var normal = Vector3.Cross(b - a, c - a);
                if (Vector3.Dot(normal, direction) >= 0)
                    continue;
                float t = Vector3.Dot(a - origin, normal) / Vector3.Dot(direction, normal);
                var point = origin + direction * t;
                if (t < 0 || t > best || !Inside(point, a, b, normal) || !Inside(point, b, c, normal) || !Inside(point, c, a, normal))
                    continue;
                best = t;
                hit = Hit(origin, direction, t, normal, index);
                found = true;
            }
            return found;
        }

        static bool Inside(Vector3 point, Vector3 from, Vector3 to, Vector3 normal) =>
            Vector3.Dot(Vector3.Cross(to - from, point - from), normal) >= -1e-6f;
    }

    /// <summary>
    /// Nothing is simulated in this stub: these flags are only stored, so a body never falls or is
    /// moved by physics, unlike Unity.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// Always true here; in Unity it is false for a mesh imported without Read/Write enabled.
        /// </summary>
        public bool isReadable => true;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesHitTriggers = true;

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction triggers)
        {
            bool hitTriggers = triggers == QueryTriggerInteraction.Collide || triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return EngineLoop.components.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy &&
                (layerMask & 1 << c.gameObject.layer) != 0 && (hitTriggers || !c.isTrigger));
        }

        /// <summary>The nearest hit; a collider that the ray starts inside is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool found = false;
            foreach (var collider in Candidates(layerMask, queryTriggerInteraction))
            {
                if (collider.Contains(origin) || !collider.Raycast(origin, direction, maxDistance, out var hit))
                    continue;
                if (!found || hit.distance < hitInfo.distance)
                    hitInfo = hit;
                found = true;
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>Whether a collider's bounds come within radius of position.</summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Candidates(layerMask, queryTriggerInteraction).Any(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius);

        /// <summary>Fills results with the colliders whose bounds come within radius of the segment point0..point1.</summary>
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int count = 0;
            foreach (var collider in Candidates(layerMask, queryTriggerInteraction))
            {
                if (count == results.Length)
                    break;
                // Only the collider's axis-aligned bounds are tested, so a rotated box or a sphere
                // can be reported where Unity, which tests the collider's actual shape, would not.
                if (SegmentToBounds(point0, point1, collider.bounds, out _) <= radius)
                    results[count++] = collider;
            }
            return count;
        }

        /// <summary>Transforms are read directly by every query, so there is nothing to push.</summary>
        public static void SyncTransforms()
        {
        }

        internal static Vector3 ClosestOnSegment(Vector3 point, Vector3 a, Vector3 b)
        {
            var ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(point - a, ab) / ab.sqrMagnitude);
            return a + ab * t;
        }

        /// <summary>The distance from the segment to the box; the distance is convex along the segment.</summary>
        internal static float SegmentToBounds(Vector3 a, Vector3 b, Bounds bounds, out Vector3 segmentPoint)
        {
            float low = 0, high = 1;
            for (int i = 0; i < 40; i++)
            {
                float m1 = low + (high - low) / 3, m2 = high - (high - low) / 3;
                if (PointToBounds(Vector3.Lerp(a, b, m1), bounds) <= PointToBounds(Vector3.Lerp(a, b, m2), bounds))
                    high = m2;
                else
                    low = m1;
            }
            segmentPoint = Vector3.Lerp(a, b, (low + high) / 2);
            return PointToBounds(segmentPoint, bounds);
        }

        static float PointToBounds(Vector3 point, Bounds bounds) => (bounds.ClosestPoint(point) - point).magnitude;

        /// <summary>OnTriggerEnter, OnTriggerStay and OnTriggerExit to both objects of each pair whose bounds overlap when one is a trigger.</summary>
        internal static void SendTriggerMessages()
        {
            var colliders = EngineLoop.components.OfType<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            var bounds = colliders.Select(c => c.bounds).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    // No Rigidbody is required here, whereas Unity sends trigger messages only
                    // when at least one of the two objects has a Rigidbody. Overlap is also judged
                    // by axis-aligned bounds, not by the colliders' shapes.
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].gameObject != colliders[j].gameObject &&
                        bounds[i].Intersects(bounds[j]))
                        now.Add((colliders[i], colliders[j]));
                }
            }
            foreach (var pair in now)
                SendPair(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToArray())
                SendPair(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendPair((Collider a, Collider b) pair, string message)
        {
            if (pair.a.gameObject.activeInHierarchy)
                pair.a.gameObject.SendMessage(message, pair.b);
            if (pair.b.gameObject.activeInHierarchy)
                pair.b.gameObject.SendMessage(message, pair.a);
        }
    }
}
