/*
 * Builds a flat grid mesh over the world's land area and fades parts of it by editing vertex
 * alpha. Setup takes the widest world bounds, then CreateMesh lays out four vertices per tile plus
 * one shared vertex where four tiles meet. It also records which vertices belong to each "x,y"
 * tile key in _vertBuckets and stitches the tiles together with edge and corner quads.
 * NormalizeUvs and Initialize must follow CreateMesh because they read its vertices. PaintVerts
 * writes alpha into the cached _colors array, and DoUpdate pushes those colors to the mesh once
 * and clears the cache, so several paints between updates land together.
 */
using UnityEngine;
using System.Collections.Generic;

public class LandExpansionEffect : MonoBehaviour
{

    #region Protected Interface
    /// <summary>
    /// Both settings are read from the database on every access. _cellsPerTile converts cell bounds
    /// into tiles and, together with _tileSize, scales tile coordinates back to world units.
    /// </summary>
    protected int _cellsPerTile {get {return (int)PelneVexDatabase.GetSetting("tilesPerExpansion");}}
    protected float _tileSize {get {return (float)PelneVexDatabase.GetSetting("tileSize");}}
    /// <summary>
    /// Maps an "x,y" tile key to the indices of that tile's four vertices and of every corner
    /// vertex touching it.
    /// </summary>
    protected SODictionary<List<int>> _vertBuckets = new SODictionary<List<int>>();
    /// <summary>
    /// Each entry holds the four vertex indices around one corner, in the order corners are
    /// created, so entry n belongs to vertex _cornerOffset + n.
    /// </summary>
    protected List<int[]> _cornerRefs = new List<int[]>(0);
    protected byte _clearColor = 255;
    #endregion

    #region Private Interface
    /// <summary>
    /// Index of the first corner vertex, equal to the count of per-tile vertices.
    /// </summary>
    private int _cornerOffset;
    private int _xMin;
    private int _yMin;
    private int _xMax;
    private int _yMax;
    private Mesh _mesh;
    private Color32[] _colors;
    /// <summary>
    /// Half of Tightness sets how far interior tile edges sit from the tile centre; EdgeWidth is
    /// used instead on the outer sides of the grid.
    /// </summary>
    public float Tightness = .8f;
    public float EdgeWidth = .5f;
    /// <summary>
    /// Setting this flag makes the next DoUpdate rebuild the mesh, colors included, and then clear
    /// the flag.
    /// </summary>
    public bool r = false;
    #endregion

    #region Setup & Update
    private void CreateMesh()
    {
        _vertBuckets = new SODictionary<List<int>>();
        _cornerRefs = new List<int[]>(0);

        // With Tightness 0.8 each interior edge is 0.4 tile from the centre, so a tile spans x+0.1
        // to x+0.9 and leaves a 0.2 gap for the stitching quads to fill. With EdgeWidth 0.5, outer
        // edges fall at x+0 and x+1.
        float vertSpacingException = Tightness * .5f;
        float horizSpacingException = Tightness * .5f;

        // One extra 'tile' on either side so that edges look good.
        int xMin = _xMin / _cellsPerTile - (_xMin % _cellsPerTile != 0 ? 1 : 0) - 1;
        // C# division truncates toward zero. With 4 cells per tile, a minimum of -7 gives -1,
        // steps to -2 for the remainder and -3 for the margin; a maximum of 7 gives 1, then 2,
        // then 3.
        int xMax = _xMax / _cellsPerTile + (_xMax % _cellsPerTile != 0 ? 1 : 0) + 1;
        int yMin = _yMin / _cellsPerTile - (_yMin % _cellsPerTile != 0 ? 1 : 0) - 1;
        int yMax = _yMax / _cellsPerTile + (_yMax % _cellsPerTile != 0 ? 1 : 0) + 1;

        int width = xMax - xMin;
        int height = yMax - yMin;

        // Initialize
        int dex = 0;
        int tris = 0;
        int verts = 0;
        // Per-tile vertices fill the indices below width*height*4, and corner vertices follow from
        // cornerStart, one for each interior meeting point. For example, 3 by 2 tiles give 24 tile
        // vertices and 2 corners.
        int cornerStart = width * height * 4;

        _cornerOffset = width * height * 4;

        Vector3[] vertices = new Vector3[width * height * 4 + (width - 1) * (height - 1)];

        // Each x column emits 2*height vertices along its low-x edge, then 2*height along its
        // high-x edge, with each tile adding a pair at its low-y and high-y ends. The triangle
        // loop's index arithmetic assumes this column layout.
        for (int x = xMin; x < xMax; x++)
        {
            float xRemainder = (x == xMin ? EdgeWidth : vertSpacingException);
            float next_xRemainder = (x == xMax - 1 ? EdgeWidth : vertSpacingException);

            // Along X axis
            for (int y = yMin; y < yMax; y++)
            {
                float yRemainder = (y == yMin ? EdgeWidth : horizSpacingException);
                float next_yRemainder = (y == yMax - 1 ? EdgeWidth : horizSpacingException);

                string minKey_minAxis = x + "," + y;
                var minVerts = GetVertBucket(minKey_minAxis);

                // Both vertices go into the tile's bucket so that PaintVerts on that key reaches
                // them.
                minVerts.Add(dex);
                minVerts.Add(dex + 1);

                vertices[dex++] = new Vector3(
                    (x + .5f - xRemainder) * _tileSize * ((float)_cellsPerTile),
                    0.0f,
                    (y + .5f - yRemainder) * _tileSize * ((float)_cellsPerTile)
                    );

                vertices[dex++] = new Vector3(
                    (x + .5f - xRemainder) * _tileSize * ((float)_cellsPerTile),
                    0.0f,
                    (y + .5f + next_yRemainder) * _tileSize * ((float)_cellsPerTile)
                    );
            }

            // Along Y axis
            for (int y = yMin; y < yMax; y++)
            {
                float yRemainder = (y == yMin ? EdgeWidth : horizSpacingException);
                float next_yRemainder = (y == yMax - 1 ? EdgeWidth : horizSpacingException);

                string maxKey_minAxis = x + "," + y;
                var maxVerts = GetVertBucket(maxKey_minAxis);

                maxVerts.Add(dex);
                maxVerts.Add(dex + 1);

                vertices[dex++] = new Vector3(
                    (x + .5f + next_xRemainder) * _tileSize * ((float)_cellsPerTile),
                    0.0f,
                    (y + .5f - yRemainder) * _tileSize * ((float)_cellsPerTile)
                    );

                vertices[dex++] = new Vector3(
                    (x + .5f + next_xRemainder) * _tileSize * ((float)_cellsPerTile),
                    0.0f,
                    (y + .5f + next_yRemainder) * _tileSize * ((float)_cellsPerTile)
                    );
            }
        }

        // Corners
        for (int x = xMin; x < xMax - 1; x++)
        {
            for (int y = yMin; y < yMax - 1; y++)
            {
                int next_x = x + 1;
                int next_y = y + 1;

                // A corner sits at the point shared by four neighbouring tiles and joins all four
                // buckets, so painting any one of them re-averages it. These keys already exist
                // from the tile loops, so the indexer needs no GetVertBucket.
                _vertBuckets[(x + "," + y)].Add(cornerStart);
                _vertBuckets[(next_x + "," + y)].Add(cornerStart);
                _vertBuckets[(x + "," + next_y)].Add(cornerStart);
                _vertBuckets[(next_x + "," + next_y)].Add(cornerStart);

                vertices[cornerStart++] = new Vector3(
                    (x + 1.0f) * _tileSize * ((float)_cellsPerTile),
                    0.0f,
                    (y + 1.0f) * _tileSize * ((float)_cellsPerTile)
                    );
            }
        }

        // verts now points at the first corner vertex and advances once per corner quad, in the
        // same order as the corners were created.
        verts = width * height * 4;

        int length = (2 * width - 1) * (2 * height - 1) * 6 + (width - 1) * (height - 1) * 12;
        int[] triangles = new int[length];

        // h walks the vertex columns and w the vertex rows within column h, so each step joins w
        // and w+1 with the same rows 2*height further on. Odd h is the gap between tiles along x,
        // and odd w is the gap along y. Where both are odd, the quad surrounds a corner and is
        // fanned into four triangles around it; every other quad becomes two triangles.
        for (int h = 0; h < 2 * width - 1; h++)
        {
            for (int w = h * (2 * height); w < (h + 1) * (2 * height) - 1; w++)
            {
                if (w % 2 == 1 && h % 2 == 1)
                {
                    // The four surrounding vertices are recorded so that PaintVerts can average
                    // their alpha into the corner.
                    _cornerRefs.Add(new int[] {w, w + 1, w + height * 2 + 1, w + height * 2});

                    triangles[tris++] = w;
                    triangles[tris++] = w + 1;
                    triangles[tris++] = verts;
                    triangles[tris++] = w + 1;
                    triangles[tris++] = w + height * 2 + 1;
                    triangles[tris++] = verts;
                    triangles[tris++] = w + height * 2 + 1;
                    triangles[tris++] = w + height * 2;
                    triangles[tris++] = verts;
                    triangles[tris++] = w + height * 2;
                    triangles[tris++] = w;
                    triangles[tris++] = verts;
                    verts++;
                }
                else
                {
                    triangles[tris++] = w;
                    triangles[tris++] = w + 1;
                    triangles[tris++] = w + height * 2;
                    triangles[tris++] = w + height * 2;
                    triangles[tris++] = w + 1;
                    triangles[tris++] = w + height * 2 + 1;
                }
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = "Scripted_Plane_New_Mesh";
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        GetComponent<MeshFilter>().mesh = mesh;
        _mesh = mesh;
    }

    private List<int> GetVertBucket(string id)
    {
        List<int> val;
        if (!_vertBuckets.TryGetValue(id, out val))
        {
            val = new List<int>(0);
            _vertBuckets[(id)] = val;
        }
        return val;
    }

    private void NormalizeUvs()
    {
        Vector3[] vertices = _mesh.vertices;
        Vector2[] normUvs = new Vector2[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            // u is x minus z and v is the average of x and z, so a vertex at (2, 0, 2) maps to (0,
            // 2) and one at (2, 0, 0) maps to (2, 1).
            float x = vertices[i].x - vertices[i].z;
            float y = (vertices[i].x + vertices[i].z) * .5f;
            normUvs[i] = new Vector2(x, y);
        }
        _mesh.uv = normUvs;
    }

    protected void PaintVerts(string key, byte color)
    {
        // Unknown keys are ignored. When no cached colors exist, the mesh's current colors are
        // copied in and edited until DoUpdate writes them back.
        if (!_vertBuckets.ContainsKey(key))
        {
            return;
        }

        if (_colors == null)
        {
            _colors = _mesh.colors32;
        }

        List<int> cornersToProcess = new List<int>(0);

        // Handle any of the corners being hit.
        foreach (int vert in GetVertBucket(key))
        {
            // Indices from _cornerOffset onward are corners. They are deferred so that their
            // averages use the alpha just written to the tile vertices.
            if (vert >= _cornerOffset && vert - _cornerOffset < _cornerRefs.Count)
            {
                cornersToProcess.Add(vert);
            }
            else
            {
                Color32 col = _colors[vert];
                col.a = color;
                _colors[vert] = col;
            }
        }

        foreach (int corner in cornersToProcess)
        {
            int colorSum = 0;
            int numRefs = 0;
            // A corner takes the integer mean alpha of its four surrounding vertices, so alphas
            // 255, 255, 0 and 0 give 127.
            foreach (int cornerRef in _cornerRefs[corner - _cornerOffset])
            {
                colorSum += _colors[cornerRef].a;
                ++numRefs;
            }

            Color32 corn = _colors[corner];
            corn.a = (byte)(colorSum / numRefs);
            _colors[corner] = corn;
        }
    }

    protected virtual void Initialize()
    {
        // Starts every vertex white at _clearColor alpha and leaves the array cached for the next
        // DoUpdate to apply.
        _colors = new Color32[_mesh.vertices.Length];
        for (int i = 0; i < _colors.Length; ++i)
        {
            Color32 col = new Color32(255, 255, 255, (byte)_clearColor);
            _colors[i] = col;
        }
    }

    protected void Setup()
    {
        // On each side the bounds take the wider of the obstruction and land expansion limits.
        _xMin = Mathf.Min(SVObstructionManager.WORLD_MIN_EDGE_X, LandExpansionManager.WORLD_MIN_EDGE_X);
        _yMin = Mathf.Min(SVObstructionManager.WORLD_MIN_EDGE_Y, LandExpansionManager.WORLD_MIN_EDGE_Y);

        _xMax = Mathf.Max(SVObstructionManager.WORLD_MAX_EDGE_X, LandExpansionManager.WORLD_MAX_EDGE_X);
        _yMax = Mathf.Max(SVObstructionManager.WORLD_MAX_EDGE_Y, LandExpansionManager.WORLD_MAX_EDGE_Y);

        CreateMesh();
        // _mesh is read back from the MeshFilter before the UV and color passes use it; Initialize
        // sizes _colors from its vertex count.
        _mesh = GetComponent<MeshFilter>().mesh;
        NormalizeUvs();
        Initialize();
        MeshRenderer r= gameObject.GetComponent<MeshRenderer>();
        r.enabled = true;

    }

    protected void DoUpdate()
    {
        // Pending colors are applied once and the cache is cleared, so the next PaintVerts starts
        // again from the mesh colors.
        if (_colors != null)
        {
            _mesh.colors32 = _colors;
            _colors = null;
        }

        var landMgr = LandExpansionManager.Instance;

        if (landMgr == null)
        {
            // Without a land manager, the rebuild check below is skipped as well.
            return;
        }

        landMgr.Enabled = true;

        if(r)
        {
            r = false;
            this.CreateMesh();
            this.NormalizeUvs();
            this.Initialize();
        }

    }
    #endregion
}
