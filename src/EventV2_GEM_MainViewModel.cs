using UnityEngine;

/// <summary>
/// Base of the events' main dialog (the GEM): it holds the event's context, the event's tabs
/// (the context's gem tabs), and the host character and speech bubble that tutorial actions
/// show and hide.
/// </summary>
[Unbindable]
public class EventV2_GEM_MainViewModel : EventV2_ContextViewModel
{
	private bool _characterActive = true;
	private bool _speechBubbleActive;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (_eventContext == null && !string.IsNullOrEmpty(_eventID))
		{
			_eventContext = EventV2Manager.GetEventContextStatic(_eventID);
		}
	}

	public bool CharacterActive
	{
		get { return _characterActive; }
		set
		{
			_characterActive = value;
			NotifyPropertyChanged("CharacterActive");
		}
	}

	public bool getSpeechBubbleActive
	{
		get { return _speechBubbleActive; }
		set
		{
			_speechBubbleActive = value;
			NotifyPropertyChanged("getSpeechBubbleActive");
		}
	}

	public ProtoEventV2GemTab[] getGemTabs
	{
		get { return _eventContext != null ? _eventContext.GemTabs : null; }
	}

	/// <summary>
	/// Selects the tab at index: only that tab is marked selected.
	/// </summary>
	public void SelectTab(int index)
	{
		ProtoEventV2GemTab[] tabs = getGemTabs;
		if (tabs == null)
		{
			return;
		}
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].tabSelected = i == index;
		}
		NotifyPropertyChanged("getGemTabs");
	}

	/// <summary>
	/// Selects the first tab (the event's progress and its bonus quests).
	/// </summary>
	public void SelectBonusTab()
	{
		SelectTab(0);
	}
}
