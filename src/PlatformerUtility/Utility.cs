using UnityEngine;

namespace PlatformerUtility
{
    public static class Utility
    {
        /// <summary>
        /// The world-space corners of the triangle the ray hit. The mesh must be readable.
        /// </summary>
        public static Vector3[] GetHitTriangle(RaycastHit hit, MeshCollider meshCollider)
        {
            Mesh mesh = meshCollider.sharedMesh;
            int[] triangles = mesh.triangles;
            Vector3[] vertices = mesh.vertices;
            Transform meshTransform = meshCollider.transform;

            int first = hit.triangleIndex * 3;
            return new Vector3[]
            {
                meshTransform.TransformPoint(vertices[triangles[first]]),
                meshTransform.TransformPoint(vertices[triangles[first + 1]]),
                meshTransform.TransformPoint(vertices[triangles[first + 2]])
            };
        }

        /// <summary>
        /// Clamps point's x and z into the triangle's bounding rectangle and puts y on the
        /// triangle's plane there; a vertical triangle gives its highest corner's y.
        /// </summary>
        /// <param name="bounds">x min, x max, z min, z max of the triangle's corners.</param>
        public static Vector3 GetClosestPointWithinTriangleBoundaries(Vector3 point, Vector3[] triangle, out Vector4 bounds)
        {
            Vector3 a = triangle[0];
            Vector3 b = triangle[1];
            Vector3 c = triangle[2];

            bounds = new Vector4(
                Mathf.Min(a.x, Mathf.Min(b.x, c.x)),
                Mathf.Max(a.x, Mathf.Max(b.x, c.x)),
                Mathf.Min(a.z, Mathf.Min(b.z, c.z)),
                Mathf.Max(a.z, Mathf.Max(b.z, c.z)));

            float x = Mathf.Clamp(point.x, bounds.x, bounds.y);
            float z = Mathf.Clamp(point.z, bounds.z, bounds.w);

            Vector3 normal = Vector3.Cross(b - a, c - a);
            float y;
            if (Mathf.Abs(normal.y) <= 1e-5f * normal.magnitude)
            {
                y = Mathf.Max(a.y, Mathf.Max(b.y, c.y));
            }
            else
            {
                // The plane through a: normal · (p - a) = 0, solved for p.y.
                y = a.y - (normal.x * (x - a.x) + normal.z * (z - a.z)) / normal.y;
            }

            return new Vector3(x, y, z);
        }
    }
}
