/*
 * Builds one flat mesh at sea level with a quad for each sea sector. Filled gap cells join
 * neighbouring quads, and each four-way gap crossing is fanned around a shared corner vertex.
 * Highlighting works through vertex alpha. SetHighlight paints the vertex buckets of the chosen
 * sectors into a pending Color32 array, and LateUpdate's DoUpdate pushes that array to the mesh
 * once per frame, refills ParticleMesh with the fully opaque vertices and then drops the array.
 * LateUpdate also pulses the material alpha. Setup has to run before any painting, so SetHighlight
 * forces it when Start has not run yet.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SeaSectorArea : MonoBehaviour
{
	public UnityEngine.Mesh ParticleMesh;
	public Color PulseColor = new Color(1f, 1f, 1f, 1f);
	public float PulseInterval = 1.5f;

	private float _fade = 0;
	private Renderer _meshRenderer;
	/// <summary>
	/// _lastHighlight holds the ids painted opaque on an earlier call, so they can be cleared.
	/// _nextHighlight collects the ids painted in this frame, and LateUpdate moves them into
	/// _lastHighlight once it has been nulled.
	/// </summary>
	private HashSet<string> _lastHighlight;
	private HashSet<string> _nextHighlight = new HashSet<string> ();
	private List<TreasureHuntingManager.Sector> _lastHighlightedSectors;
	private bool _started = false;
	/// <summary>
	/// ParticleMesh gets only points, and this fixed triangle over its first three vertices gives
	/// it a valid index list.
	/// </summary>
	private int[] dummyTri = new int[] {0, 1, 2};

	private void Awake ()
	{
		_meshRenderer = gameObject.GetComponent<Renderer> ();
	}

	/// <summary>
	/// These settings are looked up again on each access, so CreateMesh reads them many times.
	/// </summary>
	private int _cellsPerTile {
		get { return (int)PelneVexDatabase.GetSetting ("tilesPerSeaSector");}
	}

	private float _tileSize {
		get { return (float) PelneVexDatabase.GetSetting ("tileSize"); }
	}

	public void SetHighlight (List<TreasureHuntingManager.Sector> sectors) {
		// Called before Start: DoStart builds the mesh, and running LateUpdate at once pushes the
		// initial transparent colours before any painting.
		if (!_started) {
			DoStart ();
			LateUpdate ();
		}
	
		//If null or empty, then hide
		if (sectors == null || sectors.Count == 0) {
			if(_meshRenderer!=null){
				_meshRenderer.enabled = false;
			}
			return;
		} 

		//Otherwise make sure mesh is visible
		if(_meshRenderer!=null){
			_meshRenderer.enabled = true;
		}

		//If this is the same list as before, don't redo
		//check the elements if the list count is the comparison can say for sure
		//sectors were changed/removed/added
		if (_lastHighlightedSectors != null && _lastHighlightedSectors.Count == sectors.Count && _lastHighlightedSectors.Except (sectors).Count () < 1) {
			return;
		}


		// The old sectors go back to transparent before the new ones turn opaque, so a sector that
		// is in both lists ends up opaque.
		if (_lastHighlight != null) {
			foreach (string id in _lastHighlight) {
				PaintVerts (id, 0x00);
			}
			_lastHighlight = null;
		}
		foreach (var sector in sectors) {
			var id = sector.ProtoData.id;
			PaintVerts (id, 0xff);
			_nextHighlight.Add (id);
		}
		_lastHighlightedSectors = sectors;
	}

	public void StartParticles (List<TreasureHuntingManager.Sector> sectors)
	{

		// Copies every vertex of the given sectors, corner vertices included, into ParticleMesh.
		// Ids with no bucket get an empty one through GetVertBucket.
		if (sectors != null && ParticleMesh != null) {
			ParticleMesh.Clear ();
			List<Vector3> verts = new List<Vector3> ();
			

			foreach (var sector in sectors) {
				var id = sector.ProtoData.id;

				List<int> vertBucket = GetVertBucket (id);
				foreach (var vertId in vertBucket) {
					verts.Add (_mesh.vertices [vertId]);
				}
			}
			if (verts.Count > 3) {
				ParticleMesh.vertices = verts.ToArray();
				ParticleMesh.triangles = dummyTri;
			}			
		}
	}

	private void Start ()
	{
		if (!_started) {
			DoStart ();
		}
	}

	private void DoStart ()
	{
		_started = true;
		// With the clear alpha at zero before Setup, Initialize makes the whole mesh transparent
		// until sectors are painted.
		_clearColor = 0;
		Setup ();
	}

	private void LateUpdate ()
	{
		//only for the sector shown on nav page
		if (!_meshRenderer.enabled) {
			return;
		}
		//Update only for highlighted areas
		DoUpdate ();
		// The handover only happens while the renderer is enabled, because the early return above
		// skips it when the renderer is hidden.
		if (_lastHighlight == null) {
			_lastHighlight = _nextHighlight;
			_nextHighlight = new HashSet<string> ();
			_fade = 1f;
		}

		//animate color for all visible areas
		if (_meshRenderer.enabled) {
			float alpha = 1f;
			if (PulseInterval > 0.0f) {
				// PingPong moves alpha from 0 to 1 and back, once each 2 × PulseInterval seconds.
				// Example: 1.5 gives a 3 s cycle, and at Time.time 2.25 alpha is 0.5.
				_fade = Mathf.PingPong(Time.time / PulseInterval, 1.0f );
				alpha = _fade;
			}
			_meshRenderer.materials [0].SetVector ( "_Color", new Vector4 ( 1.0f, 1.0f, 1.0f, alpha ));
		}
	}

	private void CreateMesh ()
	{
		_vertBuckets = new SODictionary<List<int>>();
		_cornerRefs = new List<int[]>(0);
		// Inner sector sides sit Tightness/2 sector widths from the centre. Example: 0.95 spans
		// x+0.025 to x+0.975, which leaves a 0.05 gap to the neighbour. Outer sides of the edge
		// sectors use EdgeWidth instead.
		var OFFSET = Tightness * 0.5f;
		var YOFFSET = Tightness * .5f;

		int minXSearch = TreasureHuntingManager.SEA_MIN_EDGE_X;
		int minYSearch = TreasureHuntingManager.SEA_MIN_EDGE_Y;
		int maxXSearch = TreasureHuntingManager.SEA_MAX_EDGE_X;
		int maxYSearch = TreasureHuntingManager.SEA_MAX_EDGE_Y;

		// Example with 10 cells per sector: min edge 25 gives 2 − 1 − 1 = 0, and max edge 95 gives
		// 9 + 1 + 1 = 11, so width is 11 sectors.
		int realMinX = (minXSearch / (_cellsPerTile)) - ((minXSearch % _cellsPerTile == 0) ? 0 : 1) - 1;
		int realMaxX = (maxXSearch / (_cellsPerTile)) + ((maxXSearch % _cellsPerTile == 0) ? 0 : 1) + 1;
		int realMinY = (minYSearch / (_cellsPerTile)) - ((minYSearch % _cellsPerTile == 0) ? 0 : 1) - 1;
		int realMaxY = (maxYSearch / (_cellsPerTile)) + ((maxYSearch % _cellsPerTile == 0) ? 0 : 1) + 1;

		int width = realMaxX - realMinX;
		int length = realMaxY - realMinY;
		var theHeight = TreasureHuntingManager.Instance.seaLevel;
		var vCount = 0;			
		// Corner vertices come after the four side vertices of every sector. This index is stored
		// so PaintVerts can tell them apart.
		var cornerOffset = width * length * 4;
		_cornerOffset = cornerOffset;
		var theVerts = new Vector3[width * length * 4 + (width - 1) * (length - 1)];
		// Each sector column writes two vertex columns of 2 × length vertices each: first the left
		// side, bottom and top per sector, then the right side. Vertex column 2k is the left side
		// of sector column k, and 2k+1 is its right side.
		for (var x = realMinX; x < realMaxX; x++) {
			var preOffset = (x == realMinX) ? EdgeWidth : OFFSET;
			var postOffset = (x == realMaxX - 1) ? EdgeWidth : OFFSET;
			for (var y = realMinY; y < realMaxY; y++) {
				var preYOffset = (y == realMinY) ? EdgeWidth : YOFFSET;
				var postYOffset = (y == realMaxY - 1) ? EdgeWidth : YOFFSET;

				string sectorId = x + "," + y;
				List<int> vertBucket = GetVertBucket (sectorId);
				vertBucket.Add (vCount);
				vertBucket.Add (vCount + 1);
				theVerts [vCount++] = new Vector3 ((x + 0.5f - preOffset) * _tileSize * _cellsPerTile, theHeight, (y + 0.5f - preYOffset) * _tileSize* _cellsPerTile);
				theVerts [vCount++] = new Vector3 ((x + 0.5f - preOffset) * _tileSize* _cellsPerTile, theHeight, (y + 0.5f + postYOffset) * _tileSize* _cellsPerTile);
			}
			
			for (var y = realMinY; y < realMaxY; y++) {
				var preYOffset = (y == realMinY) ? EdgeWidth : YOFFSET;
				var postYOffset = (y == realMaxY - 1) ? EdgeWidth : YOFFSET;

				string sectorId = x + "," + y;
				List<int> vertBucket = GetVertBucket (sectorId);
				vertBucket.Add (vCount);
				vertBucket.Add (vCount + 1);
				theVerts [vCount++] = new Vector3 ((x + 0.5f + postOffset) * _tileSize* _cellsPerTile, theHeight, (y + 0.5f - preYOffset) * _tileSize* _cellsPerTile);
				theVerts [vCount++] = new Vector3((x + 0.5f + postOffset) * _tileSize* _cellsPerTile, theHeight, (y + 0.5f + postYOffset) * _tileSize* _cellsPerTile);
			}
			
		}


		// One corner vertex sits at each inner sector-grid crossing, at the centre of the gap. It
		// is added to the buckets of all four sectors around it, in x-then-y order.
		for (var x = realMinX; x < realMaxX - 1; x++) {			
			for (var y = realMinY; y < realMaxY - 1; y++) {
				var right = x + 1;
				var bottom = y + 1;
				_vertBuckets [x + "," + y].Add (cornerOffset);
				_vertBuckets [right + "," + y].Add (cornerOffset);
				_vertBuckets [x + "," + bottom].Add (cornerOffset);
				_vertBuckets [right + "," + bottom].Add (cornerOffset);
				theVerts [cornerOffset++] = new Vector3((x + 1) * _tileSize* _cellsPerTile, theHeight, (y + 1)* _tileSize* _cellsPerTile);
			}
		}

		vCount = 0;
		cornerOffset = width * length * 4;
		// Each of the (2w−1)×(2L−1) cells between neighbouring vertex columns and rows gets two
		// triangles. The array is also sized for the extra triangles of the corner cells.
		var theFaces = new int[(2 * width - 1) * (2 * length - 1) * 2 * 3 + (width - 1) * (length - 1) * 2 * 2 * 3];
		for (var x = 0; x < 2 * width - 1; x++) {			
			for (var y = x * (2 * length); y < (x + 1) * (2 * length) - 1; y++) {
				// An odd column pair and an odd row pair together make the gap crossing. The order
				// of these cells matches the order in which corners were created, so
				// _cornerRefs[i] describes vertex cornerOffset+i.
				if (y%2 == 1 && x%2 == 1) {
					_cornerRefs.Add (new int[]{y, y + 1, y + length * 2 + 1, y + length * 2});

					theFaces [vCount++] = y;
					theFaces [vCount++] = y + 1;
					theFaces [vCount++] = cornerOffset;

					theFaces [vCount++] = y + 1;
					theFaces [vCount++] = y + length * 2 + 1;
					theFaces [vCount++] = cornerOffset;

					theFaces [vCount++] = y + length * 2 + 1;
					theFaces [vCount++] = y + length * 2;
					theFaces [vCount++] = cornerOffset;

					theFaces [vCount++] = y + length * 2;
					theFaces [vCount++] = y;
					theFaces [vCount++] = cornerOffset;
					cornerOffset++;
				}
				else {
					// Vertex y pairs with y+1 in its own column and with y+2L and y+2L+1 in the
					// next column, which makes one quad.
					theFaces[vCount++] = y;
					theFaces[vCount++] = y + 1;
					theFaces[vCount++] = y + length * 2;
					
					theFaces[vCount++] = y + length * 2;
					theFaces[vCount++] = y + 1;
					theFaces[vCount++] = y + length * 2 + 1;
				}
			}
		}
		
		Mesh theMesh = new Mesh ();
		theMesh.name = "Scripted_Plane_New_Mesh";
		theMesh.vertices = theVerts;
		theMesh.triangles = theFaces;
		theMesh.RecalculateNormals ();
		
		gameObject.GetComponent<MeshFilter> ().mesh = theMesh;	
		_mesh = theMesh;
	}

	private List<int> GetVertBucket (string id)
	{
		List<int> vertBucket;
		// Creates an empty bucket when the id is missing, so lookups that must not add buckets
		// check ContainsKey first.
		if (!_vertBuckets.TryGetValue (id, out vertBucket)) {
			vertBucket = new List<int> ();
			_vertBuckets [id] = vertBucket;
		}
		return vertBucket;
	}

	private void NormalizeUvs ()
	{
		Vector3[] vertices = _mesh.vertices;
		Vector2[] uv = new Vector2[vertices.Length];
		for (int i = 0; i < vertices.Length; i++) {
			// Maps the vertex positions diagonally. Example: position x=10, z=4 gives uv (6, 7).
			var u = vertices [i].x - vertices[i].z;
			var v = (vertices [i].x + vertices[i].z)/ 2.0f;
			uv [i] = new Vector2 (u, v);
		}
		_mesh.uv = uv;
	}

	protected void PaintVerts (string key, byte color)
	{
		// Unknown ids return here before GetVertBucket would create an empty bucket for them.
		if (!_vertBuckets.ContainsKey (key)) {
			return;
		}
		// The array is loaded lazily from the mesh once per frame, because DoUpdate nulls it after
		// pushing.
		if (_colors == null) {
			_colors = _mesh.colors32;
		}
		List<int> cornerVerts = new List<int>(0);
		foreach (var index in GetVertBucket(key)) {
			// Corner vertices are left until all side vertices have their new alpha, because each
			// corner's alpha is derived from them.
			if (index >= _cornerOffset && index - _cornerOffset < _cornerRefs.Count) {
				cornerVerts.Add(index);
				continue;
			}
			var color32 = _colors [index];
			color32.a = color;
			_colors [index] = color32;
		}

		foreach (var cornerId in cornerVerts) {
			var colorSum = 0;
			var colorDenom = 0;
			foreach (var refId in _cornerRefs[cornerId - _cornerOffset]) {
				colorSum += _colors[refId].a; 
				colorDenom += 1;
			}
			var color32 = _colors [cornerId];
			// Example: one of the four surrounding vertices opaque gives (255+0+0+0)/4 = 63, so
			// the gap fades partway.
			color32.a = (byte)(colorSum/colorDenom);
			_colors [cornerId] = color32;
		}

	}

	protected virtual void Initialize ()
	{
		// Every vertex starts white with _clearColor alpha. The mesh receives these colours at the
		// next DoUpdate.
		_colors = new Color32[_mesh.vertices.Length];
		for (var i = 0; i < _colors.Length; i++) {
			var color32 = new Color32 (0xff, 0xff, 0xff, _clearColor);
			_colors [i] = color32;
		}
	}

	protected  void Setup ()
	{
		CreateMesh ();
		
		_mesh = gameObject.GetComponent<MeshFilter> ().mesh;		
		NormalizeUvs ();
		Initialize ();
		MeshRenderer l_meshRenderer = gameObject.GetComponent<MeshRenderer> ();
		l_meshRenderer.enabled = true;
	}

	protected void DoUpdate ()
	{
		// Pushes the frame's painted colours in one assignment, then rebuilds ParticleMesh from
		// the vertices whose alpha is exactly 255.
		if (_colors != null) {
			_mesh.colors32 = _colors;
			List<Vector3> verts = new List<Vector3> ();
			if (ParticleMesh!= null && _meshRenderer.enabled) {
				ParticleMesh.Clear();
				var particleMaxVerts = _colors.Length;
				for(var i = 0; i < particleMaxVerts; i++){
					if(_colors[i].a==255){
						verts.Add (_mesh.vertices[i]);
					}
				}
				if (verts.Count > 3) {
					ParticleMesh.vertices = verts.ToArray();
					ParticleMesh.triangles = dummyTri;
				}
			}
			// Nulling the array makes the next PaintVerts reload it from the mesh, and it lets
			// DoUpdate skip the push on frames with no paint.
			_colors = null;
		}

		// Setting r asks for a full rebuild with fresh transparent colours on the next LateUpdate
		// that runs while the renderer is enabled.
		if (r) {
			r = false;
			CreateMesh ();
			NormalizeUvs ();
			Initialize ();
		}
	}

	private SODictionary<List<int>> _vertBuckets = new SODictionary<List<int>>();
	private List<int[]> _cornerRefs = new List<int[]>(0);
	private int _cornerOffset;
	private Mesh _mesh;
	private Color32[] _colors;
	/// <summary>
	/// The 0xff default only applies if Initialize runs without DoStart, because DoStart sets it to
	/// zero.
	/// </summary>
	private byte _clearColor = 0xff;
	public float Tightness = 0.95f;
	public float EdgeWidth = 0.5f;
	public bool r;
}
