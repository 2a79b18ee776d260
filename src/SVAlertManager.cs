/*
 * Keeps a table of alerts that maps each alert id to a category string, and lets other code add,
 * count, query and remove them through static wrappers that do nothing, or return 0, false or an
 * empty list, until Awake has set the instance. Each change that alters the table raises an alert
 * manager update and requests a user blob save. The table is saved as a flat id-to-category
 * dictionary and rebuilt from the same shape on restore.
 */
using System.Collections.Generic;
using System.Linq;

public class SVAlertManager : UnityEngine.MonoBehaviour, IUserBlobCallbacks2
{
	private static SVAlertManager _instance;
	
	private Dictionary<string, string> _alerts = new Dictionary<string, string>();

	public static SVAlertManager Instance
	{
		get { return _instance; }
	}

	public IEnumerable<KeyValuePair<string, string>> Alerts
	{
		get { return _alerts; }
	}

	public static void AddAlert(string id, string category)
	{
		if (_instance != null)
		{
			_instance.Add(id, category);
		}
	}

	public static void RemoveAlertById(string id)
	{
		if (_instance != null)
		{
			_instance.RemoveById(id);
		}
	}

	public static void RemoveAlertsByCategory(string category)
	{
		if (_instance != null)
		{
			_instance.RemoveByCategory(category);
		}
	}

	public static int NumAlertsForCategory(string category)
	{
		if (_instance != null)
		{
			return _instance.NumForCategory(category);
		}
		return 0;
	}

	public static int NumAlertsForClassName(string className)
	{
		if (_instance != null)
		{
			return _instance.NumForClassName(className);
		}
		return 0;
	}

	public static bool AlertExistsForId(string id)
	{
		if (_instance != null)
		{
			return _instance.ExistsForId(id);
		}
		return false;
	}

	public bool AlertExistsForIdAndCategory(string id, string category)
	{
		string foundCategory;
		bool alertExists = _alerts.TryGetValue(id, out foundCategory);
		return alertExists && foundCategory == category;
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);

		_instance = this;
	}

	/// <summary>
	/// A duplicate id keeps its first category and causes no update or save, but the alert-add
	/// notification is still raised on every call.
	/// </summary>
	public void Add(string id, string category)
	{
		if (!_alerts.ContainsKey(id))
		{
			_alerts.Add(id, category);
			RaiseAlertsAndSave();
		}
		TormeVexNotifications.RaiseAlertAdd(id, category);
	}

	public int NumForCategory(string category)
	{
		int count = 0;
		foreach (var alert in _alerts.Values)
		{
			if (alert == category)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Each alert id is looked up as database data; ids with no matching entry are never counted,
	/// whatever the class name.
	/// </summary>
	public int NumForClassName(string className)
	{
		int count = 0;
		foreach (var alert in _alerts.Keys)
		{
			var data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(alert);
			if (data != null && SVClassHelper.IsOfTypeRepresentedByString(data, className))
			{
				count++;
			}
		}
		return count;
	}
	
	public bool ExistsForId(string id)
	{
		return _alerts.ContainsKey(id);
	}
	
	/// <summary>
	/// Returns a new list each time, so callers may change it without touching the table.
	/// </summary>
	public static List<string> AlertsByCategory(string category)
	{
		List<string> allMatches = new List<string>(0);
		if(_instance != null)
		{
			foreach (KeyValuePair<string, string> pair in _instance._alerts)
			{
				if (pair.Value.Equals(category))
				{
					allMatches.Add(pair.Key);
				}
			}
		}
		return allMatches;
	}

	public void RemoveById(string id)
	{
		if (AlertExistsForId(id))
		{
			_alerts.Remove(id);
			RaiseAlertsAndSave();
		}
	}

	public void RemoveByCategory(string category)
	{
		// The check up front means the update and save happen only when at least one alert
		// matches; the loop then walks indices from the end down while removing.
		if (_alerts.ContainsValue(category))
		{
			for (int i = _alerts.Count - 1; i >= 0; i--)
			{
				var at = _alerts.ElementAt(i);
				if (at.Value.Equals(category))
				{
					_alerts.Remove(at.Key);
				}
			}
			RaiseAlertsAndSave();
		}
	}
	
	private void RaiseAlertsAndSave()
	{
		TormeVexNotifications.RaiseAlertManagerUpdate();
		SVGameManager.RequestSaveUserBlob();
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		var dictionary = new BlobSaveDictionary();

		foreach (var key in _alerts.Keys)
		{
			dictionary.Add(key, _alerts[key]);
		}

		return dictionary;
	}

	/// <summary>
	/// Clears first, so keys that are not in the blob do not survive a load; any value that is not
	/// a string is stored as a null category.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_alerts.Clear();
		foreach (var member in membersAndValues)
		{
			_alerts.Add(member.Key, member.Value as string);
		}
	}
}
