using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keep track of what resources should be displayed as popups when added
/// </summary>
public class NotifyingItems : MonoBehaviour
{
    public static NotifyingItems Instance;

	private const string kLogGroup = "NotifyingItems";

	protected HashSet<string> notifyingItems = new HashSet<string>();

	/// <summary>
	/// components may inherit from us, and we do not want that ruining our static instance
	/// </summary>
	public NotifyingItems()
	{
		if (this.GetType() == typeof(NotifyingItems))
		{
			Instance = this;
		}		
	}

	/// <summary>
	/// fill the list we display
	/// </summary>
	public void Start()
	{
		TormeVexNotifications.ResourceChanged += ResourceChangedCallback;

		notifyingItems.Clear();
		Dictionary<string, ProtoInventoryItem> items = PelneVexDatabase.GetDataByType<ProtoInventoryItem>(true);
		foreach (KeyValuePair<string, ProtoInventoryItem> ii in items)
		{
			// Only items that have a custom notify expression are tracked.
			if (ii.Value.customNotifyExpression == null)
			{
				continue;
			}
			notifyingItems.Add(ii.Key);
		}
    }
	public void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= ResourceChangedCallback;
	}

	/// <summary>
	/// when a resource changes post the acknowledgement (if done)
	/// </summary>
	/// <param name="inventoryName"></param>
	/// <param name="itemName"></param>
	/// <param name="amount"></param>
	/// <param name="delta"></param>
	/// <param name="updateHud"></param>
	private void ResourceChangedCallback(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// only interested in our inventory
		if (inventoryName != "currency")
		{
			return;
		}
		if (!IsNotifyingItem(itemName))
		{
			return;
		}
		if (delta <= 0)
		{
			return;
		}
		// Notifies only when the count rises from zero or below, that is, the first time the item
		// is gained.
		if (amount - delta > 0)
		{
			// this isn't the first time this amount goes up, so keep ignoring it forever
			return;
		}

		ProtoInventoryItem iData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemName);
		if (iData == null)
		{
			return;
		}

		// The delay comes from the "NotifyDelay" setting and is passed to the dialog queue.
		int delay = (int)PelneVexDatabase.GetSetting("NotifyDelay");
		ItemNotifyDialog.Queue(iData, delay);
	}

    //
    // Public
    //
    public bool IsNotifyingItem(string id)
	{		
		return notifyingItems.Contains(id);	
	}
}
