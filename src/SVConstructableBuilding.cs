using UnityEngine;

/// <summary>
/// A building that is built after it is placed: the market starts its construction when it is
/// placed, and its construction site finishes it.
/// </summary>
public abstract class SVConstructableBuilding : MonoBehaviour
{
	/// <summary>
	/// The prefab of the site that stands in the building's place while it is built.
	/// </summary>
	public GameObject ConstructionSitePrefab;

	/// <summary>
	/// The site standing in the building's place while it is built; null when there is none.
	/// </summary>
	protected GameObject _constructionSite;

	public abstract void StartConstruction(IProtoMultiStageBuilding item);

	public abstract void FinishConstruction();

	/// <summary>
	/// Places a new construction site where the building stands, beside it under the same parent
	/// (the building itself is hidden while it is built), and keeps it as the building's site.
	/// </summary>
	protected GameObject CreateConstructionSite()
	{
		_constructionSite = ConstructionSitePrefab != null
			? Instantiate(ConstructionSitePrefab, transform.position, transform.rotation, transform.parent)
			: new GameObject();
		_constructionSite.transform.SetParent(transform.parent, true);
		_constructionSite.transform.position = transform.position;
		return _constructionSite;
	}
}
