/*
 * Builds and colors a flat grid mesh that shows the tiles an entity would cover, painting each
 * tile ColorValid or ColorInvalid from the obstruction manager's report. The four-argument
 * UpdateFootprint rebuilds the geometry when size or blocking terrain changes, and the
 * one-argument overload only recolors when the position changes. RedrawFootprint writes four
 * vertices per tile and then calls RepaintFootprint, which writes four colors per tile in the same
 * tile order, so the two arrays stay the same length.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityFootprint : MonoBehaviour
{
	public Transform landAnchor;
	public Transform waterAnchor;

	public Color ColorValid = new Color( 0f, 1f, 0f, 0.4f );
	public Color ColorInvalid = new Color( 1f, 0f, 0f, 0.4f );

	private Vector3 _pos;
	private int _sizeX;
	private int _sizeY;
	private SVObstructionManager.TerrainType _blockingTerrain;
	
	public int SizeX { get { return _sizeX; } }
	public int SizeY { get { return _sizeY; } }

	public void UpdateFootprint( Vector3 pos )
	{
		if( _pos != pos )
		{
			_pos = pos;
			RepaintFootprint();
		}
	}

	/// <summary>
	/// A change of position alone does nothing here, because pos is only stored when size or
	/// terrain mask differs; position-only updates go through the one-argument overload.
	/// </summary>
	public void UpdateFootprint( Vector3 pos, int x, int y, SVObstructionManager.TerrainType blockingTerrain )
	{
		if( _sizeX != x || _sizeY != y || _blockingTerrain != blockingTerrain )
		{
			_pos = pos;
			_sizeX = x;
			_sizeY = y;
			_blockingTerrain = blockingTerrain;

			RedrawFootprint();
		}
	}
	
	private void RepaintFootprint()
	{
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if( meshFilter != null )
		{
			SVObstructionManager om = SVObstructionManager.Instance;
			SVObstructionManager.TerrainType[,] info = null;

			if( om )
			{
				info = om.GetObstructedArea( _pos, _sizeX, _sizeY, _blockingTerrain );
			}

			// Both anchors must be assigned; the footprint object is moved onto one of them before
			// coloring, chosen by whether the Water flag is set in the blocking mask.
			if( ( _blockingTerrain & SVObstructionManager.TerrainType.Water ) != 0 )
			{
				transform.position = landAnchor.position;
			}
			else
			{
				transform.position = waterAnchor.position;
			}

			// The i-outer, j-inner order matches RedrawFootprint, so each tile's four colors line
			// up with its four vertices; a 2x3 footprint gives 24 colors. Without an obstruction
			// manager info stays null and every tile gets ColorValid.
			List<Color> colors = new List<Color>();
			for( int i=0; i<_sizeX; ++i )
			{
				for( int j=0; j<_sizeY; ++j )
				{
					Color c = ( info != null && info[i,j] != SVObstructionManager.TerrainType.None ) ? ColorInvalid : ColorValid;
					colors.AddRange( new Color[]{ c, c, c, c} );
				}
			}

			// Colors go onto the shared mesh, so every renderer using this mesh shows the same
			// tint.
			Mesh mesh = meshFilter.sharedMesh;
			mesh.colors = colors.ToArray();

			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}
	}
	
	private void RedrawFootprint()
	{
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if( meshFilter != null )
		{
			Mesh mesh = meshFilter.sharedMesh;
			if( mesh == null )
			{
				meshFilter.mesh = new Mesh();
				mesh = meshFilter.sharedMesh;
			}
			
			mesh.Clear();
			
			// The grid is centered on the object's origin by subtracting half its size; with sizeX
			// 3 and tileSize 2, width is 6 and vertex x runs from -3 to 3.
			float tileSize = (float)PelneVexDatabase.GetSetting("tileSize");
			float width = _sizeX * tileSize;
			float height = _sizeY * tileSize;
			Vector3 midpoint = new Vector3( width / 2f, 0, height / 2f );

			
			
			Vector3[]	vertices;
			Vector2[]	uv;
			
			// Every tile maps the whole texture onto itself through these four corners.
			Vector2 topLeftUV	= new Vector2( 0f, 0f);
			Vector2 topRightUV	= new Vector2( 0f, 1f );
			Vector2 botRightUV	= new Vector2( 1f, 1f );
			Vector2 botLeftUV	= new Vector2( 1f, 0f );
			
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvlist = new List<Vector2>();
			List<int> newTriangles = new List<int>();
			
			int count = 0;
			for( int i=0; i<_sizeX; ++i )
			{
				for( int j=0; j<_sizeY; ++j )
				{
					Vector3 topLeft = new Vector3( (i)*tileSize, 0f, (j)*tileSize );
					Vector3 topRight = new Vector3( (i)*tileSize + tileSize, 0f, (j)*tileSize );
					Vector3 botRight = new Vector3( (i)*tileSize + tileSize, 0f, (j)*tileSize + tileSize );
					Vector3 botLeft = new Vector3( (i)*tileSize,  0f, (j)*tileSize + tileSize );
					
					topLeft -= midpoint;
					topRight -= midpoint;
					botRight -= midpoint;
					botLeft -= midpoint;
					
					uvlist.AddRange(new Vector2[]{topLeftUV, topRightUV, botRightUV, botLeftUV});
					verts.AddRange(new Vector3[]{topLeft, topRight, botRight, botLeft});
					// Two triangles per tile share the topRight-botLeft diagonal; count advances
					// by four because each tile adds four vertices.
					newTriangles.AddRange(new int[]{count, count+3, count+1, count+3, count+2, count+1});
					count += 4;
				}
			}
			vertices = verts.ToArray();
			mesh.vertices = vertices;
			mesh.triangles = newTriangles.ToArray();
			uv = uvlist.ToArray();
			mesh.uv = uv;
			
			
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			
			// Recoloring comes after the new vertices are set, so the color array is rebuilt to
			// the new vertex count.
			RepaintFootprint();

			Renderer renderer = gameObject.GetComponent<Renderer>();
			// Needs a Renderer on the same object; the scale is reset so each tile's UVs cover the
			// texture exactly once.
			renderer.sharedMaterial.mainTextureScale = new Vector2( 1f, 1f );
		}
	}
}
