// Small working replacement of Unity's old standard-asset script MeshCombineUtility: builds one Mesh
// from several mesh instances, each with its own matrix and chosen submesh.
using UnityEngine;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>
    /// Every instance's vertices go in, moved by its matrix (normals turned by it and normalized,
    /// uvs copied), with the triangles of its chosen submesh offset to where its vertices start.
    /// The result is a plain triangle list: generateStrips (triangle strips, long deprecated by
    /// the engine) describes the same triangles, so it changes nothing here.
    /// </summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        int vertexCount = 0;
        int triangleCount = 0;
        bool hasNormals = false;
        bool hasUvs = false;
        for (int i = 0; i < combines.Length; i++)
        {
            Mesh mesh = combines[i].mesh;
            if (mesh == null)
            {
                continue;
            }
            vertexCount += mesh.vertices.Length;
            triangleCount += mesh.GetTriangles(combines[i].subMeshIndex).Length;
            hasNormals |= mesh.normals != null && mesh.normals.Length > 0;
            hasUvs |= mesh.uv != null && mesh.uv.Length > 0;
        }

        Vector3[] vertices = new Vector3[vertexCount];
        Vector3[] normals = new Vector3[hasNormals ? vertexCount : 0];
        Vector2[] uvs = new Vector2[hasUvs ? vertexCount : 0];
        int[] triangles = new int[triangleCount];

        int vertexOffset = 0;
        int triangleOffset = 0;
        for (int i = 0; i < combines.Length; i++)
        {
            Mesh mesh = combines[i].mesh;
            if (mesh == null)
            {
                continue;
            }

            Matrix4x4 matrix = combines[i].transform;
            // Normals go through the inverse transpose so they stay square to the surface under
            // non-uniform scale.
            Matrix4x4 normalMatrix = matrix.inverse.transpose;
            Vector3[] meshVertices = mesh.vertices;
            Vector3[] meshNormals = mesh.normals;
            Vector2[] meshUvs = mesh.uv;

            for (int v = 0; v < meshVertices.Length; v++)
            {
                vertices[vertexOffset + v] = matrix.MultiplyPoint(meshVertices[v]);
            }
            if (hasNormals && meshNormals != null && meshNormals.Length == meshVertices.Length)
            {
                for (int v = 0; v < meshNormals.Length; v++)
                {
                    normals[vertexOffset + v] = normalMatrix.MultiplyVector(meshNormals[v]).normalized;
                }
            }
            if (hasUvs && meshUvs != null && meshUvs.Length == meshVertices.Length)
            {
                System.Array.Copy(meshUvs, 0, uvs, vertexOffset, meshUvs.Length);
            }

            int[] meshTriangles = mesh.GetTriangles(combines[i].subMeshIndex);
            for (int t = 0; t < meshTriangles.Length; t++)
            {
                triangles[triangleOffset + t] = meshTriangles[t] + vertexOffset;
            }

            vertexOffset += meshVertices.Length;
            triangleOffset += meshTriangles.Length;
        }

        Mesh combined = new Mesh();
        combined.name = "Combined Mesh";
        combined.vertices = vertices;
        if (hasNormals)
        {
            combined.normals = normals;
        }
        if (hasUvs)
        {
            combined.uv = uvs;
        }
        combined.triangles = triangles;
        return combined;
    }
}
