/*
 * HUD button for the event board. It tracks the current event to report the seconds until that
 * event stops, and it shows itself when a configured setting expression evaluates true. Start
 * subscribes to event changes, two event-board resource changes and HUD widget disabling, each of
 * which refreshes isActive; OnDestroy removes these subscriptions.
 */
using UnityEngine;

public class HudEventBoardButton : ViewModelBase 
{
	private EventBoardEvent _event = null;

	[Observe(ObserveFrequency.Second)]
	public float timeLeft
	{
		get
		{
			if (_event == null)
			{
				return 0.0f;
			}

			// Marked for per-second observation; with no current event, the value is 0.
			float secondsLeft = SVTime.SecondsUntil(_event.StopTimestampEvaluated);
			return secondsLeft;
		}
	}

	public bool isActive
	{
		get
		{
			ProtoSetting protoSetting = PelneVexDatabase.GetSetting("EventBoardHUDIconExpression");
			if (protoSetting != null)
			{
				return protoSetting.expressionValue.EvaluateOrDefault(false);
			}
			
			// With no such setting, the button stays inactive.
			return false;
		}
	}
	
	void Start()
	{
		EventBoardManager eventBoardManager = EventBoardManager.Instance;
		if (eventBoardManager != null)
		{
			_event = eventBoardManager.CurrentEvent;
		}

		if (!IsInitialized)
		{
			// The button is initialized here with no parent and no models if nothing else has done
			// so.
			Initialize(null, null);
		}

		EventBoardManager.NewCurrentEvent += OnNewCurrentEvent;
		TormeVexNotifications.ResourceChanged += OnResourceChanged;
		HUDWidgetPriorityHandler.HudWidgetDisabled += OnHudWidgetDisabled;
	}

	void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (itemName == "Saw_Current_Event_Board_MOTD" || itemName == "Saw_Current_Event_Board_Reminder_MOTD")
		{
			NotifyPropertyChanged("isActive");
		}
	}

	void OnDestroy()
	{
		EventBoardManager.NewCurrentEvent -= OnNewCurrentEvent;
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		HUDWidgetPriorityHandler.HudWidgetDisabled -= OnHudWidgetDisabled;
		base.OnDestroy();
	}

	public void OnNewCurrentEvent(EventBoardEvent currentEvent, EventBoardEvent lastEvent)
	{
		_event = currentEvent;
		NotifyPropertyChanged("isActive");
	}

	public void OnHudWidgetDisabled()
	{
		NotifyPropertyChanged("isActive");
	}

	public void OnClick()
	{
		float distance = SVRtsCameraController.GetNonNormalizedDistance(0.15f);
		// The dialog is spawned from the callback given to the camera pan, not right away.
		GameActionUtils.PanCameraUninterrupted(EventBoard.Instance.transform.position, distance, delegate
		{
			EventBoard.Instance.SpawnDialog();
		}, false, false);
	}
}
