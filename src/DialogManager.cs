/*
 * Queues dialog-opening callbacks so dialogs appear one at a time. Add runs a callback at once
 * when nothing is queued, showing or held by a push soft prompt; otherwise it stores the callback
 * with an optional requirements check. AttemptOpen drains that queue in order while no dialog is
 * open. It is triggered by the UICloseDialog notification and by a coroutine that polls every
 * WaitDuration seconds. OpenDialog and OpenCustomDialog refuse, returning null, whenever
 * AnyQueuedDialogs is true. Update separately measures how long the UI has had no dialog open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class DialogManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in the constructor, so it is set before Awake runs, and cleared in OnDestroy.
	/// </summary>
	public static DialogManager Instance;

	/// <summary>
	/// Sort values of dialogs; the wholesaler's locked panel passes HORSE_UNLOCK_PRIORITY as its
	/// level, so it is 0, a level every player has, and the panel claims no level lock.
	/// </summary>
	public static class DIALOG_SORT_VALUES
	{
		public const int HORSE_UNLOCK_PRIORITY = 0;
	}
	/// <summary>
	/// Seconds since a dialog was last seen open; reset to 0 each frame one is open or
	/// SVUIManager.Instance is null.
	/// </summary>
	public float IdleSeconds;

	/// <summary>
	/// Pending callbacks in insertion order; an entry whose requirements return false stays queued
	/// and later entries may open ahead of it.
	/// </summary>
	private List<OpenAction> openActions = new List<OpenAction>(0);

	/// <summary>
	/// Polling period for TimerLoop, read on every iteration, so a change takes effect from the
	/// next wait.
	/// </summary>
	public float WaitDuration = 1f;

	public DialogManager()
	{
		if (GetType() == typeof(DialogManager))
		{
			Instance = this;
		}
	}

	private class OpenAction
	{
		public Action callback;

		public Func<bool> requirements;
	}

	private void Start()
	{
		TormeVexNotifications.UICloseDialog += new TormeVexNotifications.DialogIdHandler(CloseDialogCallback);

		StartCoroutine(TimerLoop());
	}

	private void OnDestroy()
	{
		TormeVexNotifications.UICloseDialog -= new TormeVexNotifications.DialogIdHandler(CloseDialogCallback);
		Instance = null;
	}

	private void CloseDialogCallback(string dialogId)
	{
		AttemptOpen();
	}

	private void AttemptOpen()
	{
		if (openActions.Count == 0)
		{
			return;
		}
		// Each pass opens the first entry whose requirements are null or true; if that callback
		// opens nothing, the loop goes on to the next entry, and it stops once a dialog is open or
		// no entry qualifies.
		while (!SVUIManager.Instance.AnyOpenDialogs())
		{
			OpenAction openAction = null;
			foreach (OpenAction candidate in openActions)
			{
				if (candidate.requirements == null || candidate.requirements())
				{
					openAction = candidate;
					break;
				}
			}
			if (openAction == null)
			{
				break;
			}
			// Removed before invoking, so a callback that calls Add or AnyQueuedDialogs does not
			// count itself as still queued.
			openActions.Remove(openAction);
			openAction.callback();
		}
	}

	/// <summary>
	/// When the callback runs immediately, requirements is never evaluated.
	/// </summary>
	public void Add(Action callback, Func<bool> requirements = null)
	{
		if (AnyQueuedDialogs())
		{
			OpenAction item = new OpenAction
			{
				callback = callback,
				requirements = requirements
			};
			openActions.Add(item);
		}
		else
		{
			callback();
		}
	}

	/// <summary>
	/// The request is dropped, not queued, when anything is pending; callers must handle null.
	/// </summary>
	public T OpenCustomDialog<T>() where T : Component
	{
		if (!AnyQueuedDialogs())
		{
			return SVUIManager.Instance.OpenCustomDialog<T>();
		}
		return null;
	}

	public GameObject OpenDialog(SVDialog prefab)
	{
		if (!AnyQueuedDialogs())
		{
			return SVUIManager.Instance.OpenDialog(prefab, -1);
		}
		return null;
	}

	public bool AnyQueuedDialogs()
	{
		// An open push soft prompt blocks dialogs even when the queue is empty and no dialog is
		// showing.
		if (PushNotificationManager.Instance.SoftPromptIsOpen)
		{
			return true;
		}
		return openActions.Count > 0 || SVUIManager.Instance.AnyOpenDialogs();
	}

	public int NumQueuedDialogs()
	{
		return openActions.Count;
	}

	private IEnumerator TimerLoop()
	{
		while (true)
		{
			if (openActions.Count > 0)
			{
				AttemptOpen();
			}
			yield return new WaitForSeconds(WaitDuration);
		}
	}

	private void Update()
	{
		if (SVUIManager.Instance == null || SVUIManager.Instance.AnyOpenDialogs())
		{
			IdleSeconds = 0f;
		}
		else
		{
			IdleSeconds += Time.deltaTime;
		}
	}
}
