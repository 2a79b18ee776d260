/*
 * Runs in edit mode as well as play mode. On enable, it clones sourceMesh, assigns the clone to
 * the MeshFilter, and optionally overwrites every vertex normal with one vector and every vertex
 * color with one color. OnDestroy destroys the clone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VfxMeshSetAttribute : MonoBehaviour
{
    //these apply to a copy of the Mesh pointed to by sourceMesh and not that original itself
    public Mesh sourceMesh;
    public bool setNormal;
    public Vector3 normal;
    public bool setColor;
    public Color32 color = new Color32(255, 255, 255, 255);

    Mesh mesh;

    void OnEnable()
    {
        if (sourceMesh == null)
        {
            return;
        }

        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf == null)
        {
            return;
        }

        mesh = (Mesh)Object.Instantiate(sourceMesh);
        if (mesh == null)
        {
            return;
        }

        mf.sharedMesh = mesh;

        int vertexCount = mesh.vertexCount;

        if (setNormal)
        {
            // The array length must match vertexCount for the mesh to accept it.
            Vector3[] normals = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                normals[i] = normal;
            }
            mesh.normals = normals;
        }

        if (setColor)
        {
            Color32[] colors = new Color32[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                colors[i] = color;
            }
            mesh.colors32 = colors;
        }
    }

    void OnDestroy()
    {
        if (mesh != null)
        {
            // Destroy is not permitted outside play mode, so the editor uses DestroyImmediate.
            if (Application.isEditor)
            {
                DestroyImmediate(mesh);
            }
            else
            {
                Destroy(mesh);
            }
        }
    }
}
