/*
 * Writes the controller's ParameterValue into one component of every second-channel UV of the
 * filter's shared mesh, and tells an attached FVBakeInstance when the values change. Awake caches
 * the mesh and a full-length uv2 array and forces one write. Each OnEnable writes again. UseYValue
 * selects the y component; otherwise x is used.
 */
using UnityEngine;

[RequireComponent (typeof (MeshFilter))]
public class UV2ParameterController : BaseShaderParameterController
{
    public bool UseYValue = true;

    protected Mesh _mesh;
    protected MeshFilter _filter;
    protected Vector2[] _meshUv2s;
    protected bool _isInitialized = false;
    protected FVBakeInstance _bakeInstance;

    void Awake()
    {
        _bakeInstance = GetComponent<FVBakeInstance>();

        Initialize();
    }

    void OnEnable()
    {
        SetValues();
    }

    protected virtual void Initialize()
    {
        _filter = GetComponent<MeshFilter>();

        if(_filter.sharedMesh != null)
        {
            _mesh = _filter.sharedMesh;
            
            try
            {
                _meshUv2s = GetMeshUv2s(_mesh);
                _isInitialized = true;
                SetValues( true );
            }
            catch( System.Exception )
            {
                // Any failure while reading or resizing uv2 leaves the controller uninitialized,
                // so SetValues does nothing.
                _isInitialized = false;
                _mesh = null;
                _meshUv2s = null;
                return;
            }
        }
    }

    protected static Vector2[] GetMeshUv2s( Mesh mesh )
    {
        // The array is resized to one entry per vertex and keeps existing entries. A 4-vertex mesh
        // with 2 uv2 entries gets those 2 entries followed by two zero vectors.
        if( mesh.uv2 == null || mesh.uv2.Length != mesh.vertexCount )
        {
            Vector2[] uv2s = new Vector2[mesh.vertexCount];
            
            if( mesh.uv2 != null )
            {
                for( int i = 0; i < uv2s.Length && i < mesh.uv2.Length; i++ )
                {
                    uv2s[i] = mesh.uv2[i];
                }
            }
            mesh.uv2 = uv2s;
        }
        return mesh.uv2;
    }

    protected override void SetValues()
    {
        SetValues( false );
    }

    protected virtual void MarkDirty()
    {
        if( _bakeInstance != null )
        {
            _bakeInstance.MarkDirtyMesh();
        }
    }

    protected void SetValues( bool force )
    {
        if(_isInitialized == true)
        {
            // Forcing makes the initial write mark the bake dirty even when every stored value
            // already matches.
            bool isDirtied = force;
            
            for(int i = 0; i < _meshUv2s.Length; i++)
            {
                if( UseYValue )
                {
                    if( _meshUv2s[i].y != ParameterValue )
                    {
                        isDirtied = true;
                    }
                    _meshUv2s[i].y = ParameterValue;
                }
                else
                {
                    if (_meshUv2s[i].x != ParameterValue)
                    {
                        isDirtied = true;
                    }
                    _meshUv2s[i].x = ParameterValue;
                }
            }

            // The whole array is assigned back, because edits to the cached array reach the mesh
            // only through this assignment.
            _mesh.uv2 = _meshUv2s;
            
            
            
            if( isDirtied )
            {
                MarkDirty();
            }
        }
    }
}
