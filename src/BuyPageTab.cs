using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tab of the buy page. The store marks the items new on a page (AddAlert); the tab of that page
/// shows its alert until it is opened.
/// </summary>
public class BuyPageTab : MonoBehaviour
{
	public enum PageType
	{
		GemPackages,
		CoinPackages,
		SandDollarPackages,
		SpecialOffers,
		ConsumablePackages
	}

	public PageType pageType;
	public GameObject alert;

	private static Dictionary<PageType, HashSet<string>> _alerts = new Dictionary<PageType, HashSet<string>>();

	/// <summary>
	/// Marks the item as new on the page.
	/// </summary>
	public static void AddAlert(string itemId, PageType pageType)
	{
		if (string.IsNullOrEmpty(itemId))
		{
			return;
		}
		HashSet<string> items;
		if (!_alerts.TryGetValue(pageType, out items))
		{
			items = new HashSet<string>();
			_alerts[pageType] = items;
		}
		items.Add(itemId);
	}

	public static bool HasAlert(PageType pageType)
	{
		HashSet<string> items;
		return _alerts.TryGetValue(pageType, out items) && items.Count > 0;
	}

	void OnEnable()
	{
		Refresh();
	}

	/// <summary>
	/// Opening the tab sees its new items.
	/// </summary>
	void OnClick()
	{
		_alerts.Remove(pageType);
		Refresh();
		BuyPageDialog dialog = NGUITools.FindInParents<BuyPageDialog>(gameObject);
		if (dialog != null)
		{
			dialog.SetPage(this);
		}
	}

	public void Refresh()
	{
		if (alert != null)
		{
			alert.SetActive(HasAlert(pageType));
		}
	}
}
