/*
 * Shows the keyed objects whose key equals the given state and hides the rest, so duplicate keys
 * all show, then records the state for the State getter.
 */
using UnityEngine;

[System.Serializable]
public class KeyGameObjectPair
{
	public string key;
	public GameObject gameObject;
}

public class GameObjectSwitch : MonoBehaviour
{
	public KeyGameObjectPair[] sprites;
	public GameObject Background;
	private string _State;

	public string State
	{
		get { return _State; }
	}

	public void SetState(string state, string iconOverride = null)
	{
		foreach(KeyGameObjectPair pair in sprites)
		{
			if (pair.gameObject != null)
			{
				pair.gameObject.SetActive(state == pair.key);

				// An icon override goes to every non-null pair's first UISprite, hidden pairs
				// included, because GetComponentInChildren is passed true.
				if (iconOverride.IsNotNullOrEmpty())
				{
					UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconOverride);
					UISprite sprite = pair.gameObject.GetComponentInChildren<UISprite>(true);
					sprite.atlas = atlas;
					sprite.SetSprite(iconOverride, false);
				}
			}
		}
		
		_State = state;
	}
}
