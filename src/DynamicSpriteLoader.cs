/*
 * On Start, points this object's UISprite, adding one if missing, at spriteName in atlasName.
 */
using UnityEngine;

public class DynamicSpriteLoader : MonoBehaviour
{
	public string spriteName;
	public string atlasName;

	private UISprite _spriteComponent;

	private void Start()
	{
		_spriteComponent = GetComponent<UISprite>();
		if (_spriteComponent == null)
		{
			_spriteComponent = gameObject.AddComponent<UISprite>();
		}
		_spriteComponent.SetSprite(spriteName, true, true, false, atlasName);
	}
}
