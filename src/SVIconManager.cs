/*
 * Loads the UI atlases listed in the multiscope database entries on Awake and finds which atlas
 * holds a given sprite. Atlases are keyed by their load path. Atlas lookups cache the sprite name
 * against the atlas found. It also runs in edit mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class SVIconManager : MonoBehaviour 
{
    public SODictionary<UIAtlas> _atlases= new SODictionary<UIAtlas>();
    private Dictionary<string,UIAtlas> _spriteToAtlasCache = new Dictionary<string,UIAtlas>();

    private static SVIconManager _instance;

    public static SVIconManager Instance
    {
        get { return _instance;}
    }

    /// <summary>
    /// Walks the entries from last to first. Because LoadAtlas skips paths it already has, a path
    /// listed more than once is loaded only once.
    /// </summary>
    void Awake()
    {
        _instance = this;
        _atlases.Clear();
        
        IEnumerable<ProtoUIManagerData> uiList = PelneVexDatabase.GetTopLevelMultiscopeEntries<ProtoUIManagerData>("SVUIManagerListInfo");
        ProtoUIManagerData[] uiArray = uiList.ToArray();
        for (int i = uiArray.Length - 1; i >= 0; i--)
        {
            ProtoUIManagerData uiInfo = uiArray[i];
            if(uiInfo.atlasPrefabs != null)
            {
                foreach (string atlasLoc in uiInfo.atlasPrefabs)
                {
                    LoadAtlas(atlasLoc);
                }
            }
       }
    }

    void OnDestroy()
    {
        _atlases.Clear();
        _instance = null;
    }

    public void LoadAtlas(string s)
    {
        if (!_atlases.ContainsKey(s))
        {
            UIAtlas atlas = SVAssetManager.Load<UIAtlas>(s);

            if (atlas != null)
                _atlases.Add(s, atlas);
        }
    }
    
    /// <summary>
    /// Drops the dictionary reference and then asks Unity to free assets that nothing references
    /// any more.
    /// </summary>
    public void UnloadAtlas(string s)
    {
        if (_atlases.ContainsKey(s))
        {
            _atlases.Remove(s);
            Resources.UnloadUnusedAssets();

        }
    }

    /// <summary>
    /// An empty name returns null and is not cached. A cached result, including a cached null, is
    /// returned whatever preferredAtlasName is passed. Without a preference, the first atlas in
    /// dictionary order that has the sprite wins. With one, the search goes on, and an atlas of
    /// that name replaces the earlier match.
    /// </summary>
    public UIAtlas GetAtlasForSpriteName(string spriteName, string preferredAtlasName = null)
    {
        if (this == null) return null;

        UIAtlas atlas = null;
        if (!string.IsNullOrEmpty(spriteName) && !_spriteToAtlasCache.TryGetValue(spriteName, out atlas))
        {
            foreach (UIAtlas atl in _atlases.Values)
            {
                if (atl.GetSprite(spriteName) != null)
                {
                    // Return the first atlas that has the requested sprite
                    if (atlas == null || preferredAtlasName == atl.name)
                        atlas = atl;

                    // If we're not looking for a particular atlas name, return the first one we've found
                    if (string.IsNullOrEmpty(preferredAtlasName))
                        break;

                    // Keep going looking for the preferred atlas first.
                }
            }

            _spriteToAtlasCache[spriteName] = atlas;
        }

        return atlas;
    }

    // Return sprite data for the sprite with the specified name
    public UISpriteData GetSpriteWithName(string spriteName)
    {
        if (this == null) return null;

        foreach (UIAtlas atlas in _atlases.Values)
        {
            if (atlas.GetSprite(spriteName) != null)
            {
                return atlas.GetSprite(spriteName);
            }
        }
        return null;
    }

}
