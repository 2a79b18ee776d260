using UnityEngine;

/// <summary>
/// The buy page: a tab and a page of packages for each currency; one page shows at a time.
/// </summary>
public class BuyPageDialog : MonoBehaviour
{
	public BuyPageTab[] tabs;
	public IAPPage[] pages;

	/// <summary>
	/// Shows the first page, its tab's alerts seen.
	/// </summary>
	public void Initialize()
	{
		if (pages != null && pages.Length > 0)
		{
			ShowPage(0);
		}
		if (tabs != null)
		{
			foreach (BuyPageTab tab in tabs)
			{
				tab.Refresh();
			}
		}
	}

	/// <summary>
	/// Shows the page of the currency (an inventory item id).
	/// </summary>
	public void SetPage(string currency)
	{
		if (pages == null)
		{
			return;
		}
		for (int i = 0; i < pages.Length; i++)
		{
			if (IAPManager.IAPPageCurrencyTypeToString(pages[i].currencyType) == currency)
			{
				ShowPage(i);
				return;
			}
		}
	}

	/// <summary>
	/// Shows the page of the tab (tabs and pages go in the same order).
	/// </summary>
	public void SetPage(BuyPageTab tab)
	{
		if (tabs == null)
		{
			return;
		}
		int index = System.Array.IndexOf(tabs, tab);
		if (index >= 0 && pages != null && index < pages.Length)
		{
			ShowPage(index);
		}
	}

	private void ShowPage(int index)
	{
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i].gameObject.SetActive(i == index);
		}
	}
}
