using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The forager's dialog: its hire options while ready to hire, the items it can search for while
/// ready to search (one selected, then Search), and the quantities to gather once a search is
/// complete. Each option is a slot view model with this dialog as its parent.
/// </summary>
public class HirableForagerDialog : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	public UIGrid HireGrid;
	public GameObject HireSlotPrefab;
	public UIGrid SearchGrid;
	public GameObject SearchSlotPrefab;
	public UIGrid GatherGrid;
	public GameObject GatherSlotPrefab;

	public GameObject HireGroup;
	public GameObject SearchGroup;
	public GameObject GatherGroup;

	private HirableForager _hirableForager;
	private readonly List<HirableForagerSearchOptionSlot> _searchSlots = new List<HirableForagerSearchOptionSlot>();

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length < REQUIRED_ARGUMENT_COUNT || !(models[0] is HirableForager))
		{
			return;
		}

		_hirableForager = models[0] as HirableForager;
		BuildSlots();
	}

	/// <summary>
	/// The forager this dialog acts on.
	/// </summary>
	public HirableForager HirableForagerModel
	{
		get { return _hirableForager; }
	}

	/// <summary>
	/// The search option selected, or null.
	/// </summary>
	public HirableForagerSearchOption SelectedSearchOption
	{
		get
		{
			foreach (HirableForagerSearchOptionSlot slot in _searchSlots)
			{
				if (slot.Selected)
				{
					return slot.Option;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Selects the slot's item for the search, and deselects the others.
	/// </summary>
	public void SelectSearchSlot(HirableForagerSearchOptionSlot selectedSlot)
	{
		foreach (HirableForagerSearchOptionSlot slot in _searchSlots)
		{
			slot.SetSelected(slot == selectedSlot);
		}
	}

	/// <summary>
	/// The Search button: sends the forager for the selected item and closes the dialog.
	/// </summary>
	public void OnSearchClick()
	{
		HirableForagerSearchOption option = SelectedSearchOption;
		if (option == null)
		{
			return;
		}
		_hirableForager.SearchFor(option.ItemName);
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDialog(false, false);
		}
	}

	private void BuildSlots()
	{
		HirableForagerState state = _hirableForager.State;
		SetGroupActive(HireGroup, state == HirableForagerState.ReadyToHire);
		SetGroupActive(SearchGroup, state == HirableForagerState.ReadyToSearch);
		SetGroupActive(GatherGroup, state == HirableForagerState.SearchComplete);

		_searchSlots.Clear();
		switch (state)
		{
		case HirableForagerState.ReadyToHire:
			foreach (HirableForagerHireOption option in _hirableForager.GetHireOptions())
			{
				AddSlot<HirableForagerHireOptionSlot>(HireGrid, HireSlotPrefab, option);
			}
			break;
		case HirableForagerState.ReadyToSearch:
			foreach (HirableForagerSearchOption option in _hirableForager.GetSearchOptions())
			{
				HirableForagerSearchOptionSlot slot = AddSlot<HirableForagerSearchOptionSlot>(SearchGrid, SearchSlotPrefab, option);
				if (slot != null)
				{
					_searchSlots.Add(slot);
				}
			}
			break;
		case HirableForagerState.SearchComplete:
			foreach (HirableForagerGatherOption option in _hirableForager.GetGatherOptions())
			{
				AddSlot<HirableForagerGatherOptionSlot>(GatherGrid, GatherSlotPrefab, option);
			}
			break;
		}
	}

	private T AddSlot<T>(UIGrid grid, GameObject prefab, object option) where T : ViewModelBase
	{
		if (grid == null || prefab == null)
		{
			return null;
		}
		GameObject cell = NGUITools.AddChild(grid.gameObject, prefab);
		T slot = cell.GetComponent<T>();
		if (slot != null)
		{
			slot.Initialize(this, option);
		}
		grid.Reposition();
		return slot;
	}

	private static void SetGroupActive(GameObject group, bool active)
	{
		if (group != null)
		{
			group.SetActive(active);
		}
	}
}
