/*
 * Gives the MeshFilter a generated quad when it has no mesh, in the editor and in play mode.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class SVPlaneMeshGenerator : MonoBehaviour
{
    void Awake()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = CreatePlaneMesh();
        }
    }

    private Mesh CreatePlaneMesh()
    {
        Mesh mesh = new Mesh();
        // Square from -1 to 1 on x and y at z = 0; u runs opposite to x.
        Vector3[] vertices =
        {
            new Vector3(1, 1, 0),
            new Vector3(1, -1, 0),
            new Vector3(-1, 1, 0),
            new Vector3(-1, -1, 0)
        };
        Vector2[] uvs =
        {
            new Vector2(0, 1),
            new Vector2(0, 0),
            new Vector2(1, 1),
            new Vector2(1, 0),
        };
        // Both triangles wind clockwise seen from negative z, facing a camera that looks along +z.
        int[] indices =
        {
            0, 1, 2, 2, 1, 3
        };
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = indices;

        return mesh;
    }
}
