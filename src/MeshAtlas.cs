using UnityEngine;

[RequireComponent (typeof(Renderer))]
/// <summary>
/// Modifies UVs on a renderer mesh to return the appropriate UVs given a UIAtlas
/// object and sprite name.
/// </summary>
public class MeshAtlas : MonoBehaviour {
    /// <summary>
    /// The UIAtlas used to determine which portion of a texture is mapped to the mesh UVs.
    /// </summary>
    public UIAtlas atlas = null;

    /// <summary>
    /// The name of the sprite that will be mapped to UVs.
    /// </summary>
    public string spriteName = null;

    /// <summary>
    /// A cache of the sprite data from the UIAtlas.
    /// </summary>
    UISpriteData _spriteData;

    public UISpriteData spriteData {
        get {
            if (atlas != null) {
                if (_spriteData == null || _spriteData.name != spriteName) {
                    _spriteData = atlas.GetSprite(spriteName);
                }
            }
            return _spriteData;
        }
    }

    void Awake()
    {
        // Without an atlas nothing is changed, not even the materials.
        if (atlas == null) {
            return;
        }

        Renderer r = GetComponent<Renderer>();
        Mesh m = null;

        // Only skinned renderers get a private mesh copy; for any other renderer m stays null, so
        // materials and UVs are left as they are.
        if (r is SkinnedMeshRenderer) {
            m = Instantiate((r as SkinnedMeshRenderer).sharedMesh) as Mesh;
            (r as SkinnedMeshRenderer).sharedMesh = m;
        }

        // Make a material array that contains the atlas material for each submesh. The material
        // data doesn't mean anything, we just need the shader on the atlas to render the sprite
        // switch.
        if (r != null && m != null)
        {
            Material[] mats = new Material[m.subMeshCount];
            for (int i = 0; i < m.subMeshCount; ++i)
            {
                // One atlas material per submesh keeps the material count equal to the submesh
                // count.
                mats[i] = atlas.spriteMaterial;
            }
            r.sharedMaterials = mats; // Set all submesh materials.
        }

        // Set UVs: Take existing UVs and scale/offset them according to sprite data.
        UISpriteData sprite = atlas.GetSprite(spriteName);
        if (sprite != null && m != null) {
            // Bottom, right, width and height controlled for flipping the UVs, since
            // we are flipping the Y of the UVs (because in textures 0,0 is top left vs
            // Unity which is 0,0 bottom left), but still need the sprite to take up
            // the correct UV space in the atlas. (By default the Y is located at
            // the top right corner, not the bottom left, so we need to correct
            // the origin of the UVs)
            int bottom = atlas.texture.height - (sprite.y + sprite.height);
            int right = sprite.x;
            int width = sprite.width;
            int height = sprite.height;

            Vector2[] uvs = m.uv;
            for (var i = 0; i < uvs.Length; ++i) {
                // Moves each 0..1 UV into the sprite's pixel area, then divides by the texture
                // size to get back to 0..1. Example: u 0.5, width 64, right 400, texture width 512
                // gives (32 + 400) / 512 = 0.84375.
                uvs[i] = new Vector2(
                    (uvs[i].x * width + right) / atlas.texture.width,
                    (uvs[i].y * height + bottom) / atlas.texture.height);
            }
            m.uv = uvs;
        }
    }

    /// <summary>
    /// Return the size of the sprite in pixels.
    /// </summary>
    public Vector2 spriteSize {
        get {
            if (spriteData == null) {
                // Returns one, not zero, so callers that divide by the size never divide by zero.
                return Vector2.one;
            }
            return new Vector2(spriteData.width, spriteData.height);
        }
    }

    /// <summary>
    /// Returns the size of the UIAtlas texture in pixels.
    /// </summary>
    public Vector2 atlasSize {
        get {
            if (atlas == null) {
                return Vector2.one;
            }
            return new Vector2(atlas.texture.width, atlas.texture.height);
        }
    }
}
