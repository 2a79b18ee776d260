using UnityEngine;

public class RemovableAnimatedObject : MonoBehaviour
{
    public bool ColorShift = false;             // If we should apply color shifting on the object
    public Color shiftedColor = new Color(1f, 1f, 1f, 1f);  // The default colors will set to be pure white to make it standout

    public Vector3 ShiftVariance;
    // Use this for initialization
    void Start ()
    {
        if (!ColorShift)
            return;
        // This writes into a per-instance copy of the mesh, so other renderers sharing the
        // original mesh keep their vertex colors. A missing SkinnedMeshRenderer throws here.
        SkinnedMeshRenderer renderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        Mesh mesh = Instantiate(renderer.sharedMesh);
        renderer.sharedMesh = mesh;
        var verts = mesh.vertices;
        // One color per vertex; Unity requires mesh.colors to match the vertex count.
        Color[] colors = new Color[verts.Length];
        for(int i=0; i<verts.Length; i++)
        {
            colors[i] = shiftedColor;
        }
        mesh.colors = colors;
    }
}
