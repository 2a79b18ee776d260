using UnityEngine;

/// <summary>
/// Shows a hero's interface model under this object, playing HeroAnim.
/// </summary>
public class AttachHero : MonoBehaviour
{
	/// <summary>
	/// The animation the model plays; its idle when empty.
	/// </summary>
	public string HeroAnim;

	private string _heroName;

	private GameObject _heroModel;

	public string HeroName
	{
		get { return _heroName; }
	}

	/// <summary>
	/// Replaces the model with the named hero's. An unknown hero, or one without an interface
	/// model, leaves no model.
	/// </summary>
	public void ChangeHero(string heroName)
	{
		if (_heroModel != null)
		{
			Destroy(_heroModel);
			_heroModel = null;
		}
		_heroName = heroName;
		ProtoHero hero = HeroManager.Instance != null ? HeroManager.Instance.GetProtoHero(heroName) : null;
		GameObject prefab = hero == null || string.IsNullOrEmpty(hero.visualUI) ? null : SVAssetManager.Load<GameObject>(hero.visualUI);
		if (prefab == null)
		{
			return;
		}
		_heroModel = (GameObject)Instantiate(prefab);
		_heroModel.transform.parent = transform;
		_heroModel.transform.localPosition = Vector3.zero;
		_heroModel.transform.localRotation = Quaternion.identity;
		_heroModel.layer = gameObject.layer;
		if (!string.IsNullOrEmpty(HeroAnim))
		{
			Animator animator = _heroModel.GetComponentInChildren<Animator>();
			if (animator != null)
			{
				animator.Play(HeroAnim);
			}
		}
	}
}
