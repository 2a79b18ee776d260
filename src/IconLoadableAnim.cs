using UnityEngine;

/// <summary>
/// Loadable animation that can be swapped in/out
/// Expected that this UIPanel will never have more than one icon
/// </summary>
public class IconLoadableAnim : MonoBehaviour
{


	/// public members
	public UISprite iconLocation;
	public GameObject[] bgObjects;
	public enum BackgroundObjects
	{
		StarBurst_Blue,
		StarBurst_Orange,
		None //default
	};

	/// private members
	private GameObject _bgObject;
	private bool _iconRemoved;

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start()
	{
		//Destroy mesh so 3D world does not see it, but gameobject still referenced by UISprite
		MeshFilter tempMeshFilter = iconLocation.GetComponent<MeshFilter>();
		// The sprite is still drawn by the UI, and this object's own mesh is removed so it does
		// not also show up in the 3D world.
		if (tempMeshFilter)
		{
			Destroy(tempMeshFilter);
		}
		MeshRenderer tempMeshRenderer = iconLocation.GetComponent<MeshRenderer>();
		if (tempMeshRenderer)
		{
			Destroy(tempMeshRenderer);
		}

		//Hide all bg objects
		foreach (GameObject obj in bgObjects)
		{
			obj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update()
	{	
		// When the icon turns edge-on, between 179 and 181 degrees of y rotation, it is hidden;
		// otherwise it is shown again unless RemoveIcon was called outside that window.
		if(iconLocation.gameObject.transform.rotation.eulerAngles.y > 179 &&
		   iconLocation.gameObject.transform.rotation.eulerAngles.y < 181)
		{
			iconLocation.transform.gameObject.SetActive(false);
		}
		else if(!_iconRemoved)
		{
			iconLocation.transform.gameObject.SetActive(true);
		}

		if (_bgObject != null)
		{
			// The background follows the icon every frame, offset by 10 on x and z.
			_bgObject.transform.position = iconLocation.gameObject.transform.position + new Vector3(10, 0, 10);
		}
	}

	public void AddIcon(
		string iconName,
		float scaleFactor = 0,
		BackgroundObjects bgObject = BackgroundObjects.None,
		float bgObjectScale = 0
		)
	{
		UIAtlas	atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconName);
		// Hides the old icon and background first; if no atlas is found, the icon stays hidden.
		RemoveIcon();
		
		if(atlas != null)
		{
			if (bgObject != BackgroundObjects.None)
			{
				// The enum value is the index into bgObjects, so the array order has to match
				// StarBurst_Blue, StarBurst_Orange.
				_bgObject = bgObjects[(int)bgObject];
				if (_bgObject != null)
				{
					_bgObject.SetActive(true);
				}
			}
			else if (_bgObject != null)
			{
				_bgObject.SetActive(false);
			}
			
			iconLocation.atlas = atlas;
			iconLocation.spriteName = iconName;
			iconLocation.MakePixelPerfect();
			
			Vector3 temporaryScale = iconLocation.gameObject.transform.localScale;
			
			// A scaleFactor of 0 means keep the pixel-perfect size.
			if(scaleFactor != 0)
			{
				temporaryScale *= scaleFactor;
			}

			// Keeps x negative so the icon is mirrored; an x that is already negative is left
			// alone.
			if(temporaryScale.x > 0) //icons are flipped on x-axis - issue with rotation
			{
				temporaryScale.x *= -1f;
			}
			
			iconLocation.gameObject.transform.localScale = temporaryScale;

			Vector3 temp = iconLocation.gameObject.transform.localPosition;
			// Only x is re-centred; y and z keep their offsets.
			temp.x = 0;
			iconLocation.gameObject.transform.localPosition = temp;

			_iconRemoved = false;
		}
	}
	
	public void RemoveIcon()
	{
		_iconRemoved = true;
		if (_bgObject != null)
		{
			_bgObject.SetActive(false);
		}
		iconLocation.transform.gameObject.SetActive(false);
	}
}
