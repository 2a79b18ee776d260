/*
 * Instantiates, as a child of this object, the first prefab whose IChoosableCell accepts the given
 * index and data, falling back to DefaultPrefab.
 */
using UnityEngine;

public class SVPrefabChooser : MonoBehaviour 
{
    public GameObject[] Prefabs;
    public GameObject DefaultPrefab;

	public GameObject ChoosePrefab(int index, object data)
    {
        for (int i = 0; i < Prefabs.Length; ++i)
        {
            if (Prefabs[i] == null) 
                continue;

            IChoosableCell choosable = Prefabs[i].GetComponent<IChoosableCell>();
            if (choosable == null) 
                continue;

            if (!choosable.DoesApply(index, data)) 
                continue;

            return NGUITools.AddChild(this.gameObject, Prefabs[i]);
        }
		
		// Returns null when no prefab matches and no default is set.
		if(DefaultPrefab == null)
			return null;
		
		return NGUITools.AddChild(this.gameObject, DefaultPrefab);
	}
}
