/*
 * Picks a sprite from an atlas and writes that sprite's left and bottom border values into the
 * second UV channel of a copy of the filter's mesh. It does this in edit mode as well as play
 * mode. Changing the atlas or the sprite name clears the cached sprite and rebuilds the mesh.
 * GetAtlasSprite resolves and caches the sprite on demand, falling back to the atlas's first
 * sprite when no name is set.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class TileSpriteRenderer : MonoBehaviour
{
    [SerializeField]
    private UIAtlas _atlas;
    [SerializeField]
    private string _spriteName;
    protected UISpriteData _sprite;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;

    private MeshFilter meshFilter
    {
        get
        {
            if(_meshFilter == null)
            {
                _meshFilter = GetComponent<MeshFilter>();
            }
            return _meshFilter;
        }
    }

    private MeshRenderer meshRenderer
    {
        get
        {
            if(_meshRenderer == null)
            {
                _meshRenderer = GetComponent<MeshRenderer>();
            }
            return _meshRenderer;
        }
    }

    public UIAtlas atlas
    {
        get
        { return _atlas; }
        set
        {
            if (_atlas != value)
            {
                _atlas = value;

                // A new atlas with no sprite name selected adopts the name of its first sprite.
                if( string.IsNullOrEmpty(_spriteName) && _atlas != null && _atlas.spriteList.Count > 0)
                {
                    _spriteName = _atlas.spriteList[0].name;
                }
                
                if(string.IsNullOrEmpty(_spriteName) == false)
                {
                    string tmp = _spriteName;
                    // Blanking the name first makes the setter see a change, so it clears the
                    // cached sprite and rebuilds the UVs against the new atlas.
                    _spriteName = string.Empty;
                    // Explicitly setting the sprite name with the sprite
                    // setter will also update the texture UVs
                    spriteName = tmp;
                    UpdateUV();
                }
            }
        }
    }

    public string spriteName
    {
        get
        {
            return this._spriteName;
        }
        set
        {
            // An empty value only blanks the name; the cached sprite and the mesh stay as they
            // were.
            if (string.IsNullOrEmpty(value) == true)
            {
                if (string.IsNullOrEmpty(_spriteName) == false)
                {
                    _spriteName = string.Empty;
                }
            }
            else if (_spriteName != value)
            {
                _spriteName = value;
                _sprite = null;
                UpdateUV();
            }
        }
    }

    public bool isValid
    {
        get
        { return (this.GetAtlasSprite() != null); }
    }

    public Texture mainTexture
    {
        get
        {
            if (this.meshRenderer != null && this.meshRenderer.sharedMaterial != null)
            {
                return this.meshRenderer.sharedMaterial.mainTexture;
            }
            return null;
        }
        set
        {
            // Writing through sharedMaterial changes the texture for every renderer that uses that
            // material.
            if (this.meshRenderer != null && this.meshRenderer.sharedMaterial != null)
            {
                this.meshRenderer.sharedMaterial.mainTexture = value;
            }
        }
    }

    /// <summary>
    /// Get the current sprite.
    /// </summary>
    public UISpriteData GetAtlasSprite()
    {
        if (this._sprite == null && this._atlas != null)
        {
            if (!string.IsNullOrEmpty(this._spriteName))
            {
                var sprite = this._atlas.GetSprite(this._spriteName);
                // A named sprite that is missing from the atlas yields null without trying the
                // first-sprite fallback, and nothing is cached.
                if (sprite == null)
                {
                    return null;
                }
                this._sprite = sprite;
            }

            if (this._sprite == null && this._atlas.spriteList.Count > 0)
            {
                var sprite = this._atlas.spriteList[0];
                if (sprite == null)
                {
                    return null;
                }

                this._sprite = sprite;
                if (this._sprite == null)
                {
                    return null;
                }
                this._spriteName = this._sprite.name;
            }

            if (this._sprite != null)
            {
                // UpdateUV calls back into this method, but _sprite is already set, so that nested
                // call returns the cached sprite at once.
                UpdateUV();
            }
        }
        return this._sprite;
    }

    public void UpdateUV()
    {
        if(meshFilter == null)
            return;

        UISpriteData sprite = GetAtlasSprite();

        if(sprite == null)
            return;

        Mesh mesh = meshFilter.sharedMesh;
        // The shared mesh is not edited in place. A new mesh with the same vertices, UVs and
        // triangles replaces it, so each call copies the mesh that was last assigned here.
        Mesh copyMesh = new Mesh();
        copyMesh.vertices = mesh.vertices;
        copyMesh.uv = mesh.uv;
        copyMesh.triangles = mesh.triangles;

        Vector2[] uv2 = new Vector2[copyMesh.uv.Length];

        for(int i = 0; i < uv2.Length; i++)
        {
            // Every vertex gets the same pair. For example, a sprite with borderLeft 4 and
            // borderBottom 2 sets every uv2 entry to (4, 2).
            uv2[i].x = sprite.borderLeft;
            uv2[i].y = sprite.borderBottom;
        }

        copyMesh.uv2 = uv2;

        meshFilter.sharedMesh = copyMesh;
    }
}
