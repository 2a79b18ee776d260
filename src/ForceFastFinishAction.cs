/*
 * Walks the player through fast-finishing a named object. Start taps the object's wait stage and
 * its fast-finish binders. If a binder accepts the touch, it hooks the open pick window's
 * dismissal into the forced quest state, points a bouncy arrow at the action button and registers
 * onFinish as the quest callback. onFinish removes the arrow, unhooks the window and completes; a
 * forced completion sends OnClick to the remembered button.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ForceFastFinishAction : PelneVexActionController
{
	public string itemName;
	public string additionalInfo;
	private ForcedQuestZaldeLin fqfs;
	/// <summary>
	/// Default name of the pick-window collider to point at; a non-empty param2 replaces it in
	/// Start.
	/// </summary>
	private string btnName = "btn-action";
	private GameObject _target;
	
	public ForceFastFinishAction(PelneVexAction data) : base(data) 
	{
		itemName = data.param1;
		additionalInfo = data.param2;
	}

	public override void Start() 
	{
		if(additionalInfo != null && additionalInfo != string.Empty)
		{
			btnName = additionalInfo;
		}

		GameObject go = GameActionUtils.FindObjectByName(itemName);
		if(go)
		{
			fqfs = ForcedQuestZaldeLin.activateState();
			ObjectWaitStage stage = go.GetComponentInChildren<ObjectWaitStage>();
			MVFastFinishBinder[] binders = go.GetComponentsInChildren<MVFastFinishBinder>();
			// The object counts as not found only when it has neither a stage nor any binder;
			// Start then logs and returns without completing.
			if(stage == null)
			{
				if(binders == null || binders.Length == 0)
				{
					GameProtoActions.LogError("can't find " + itemName);
					return;
				}
			}

			if(stage != null) 
			{
				stage.OnTap();
			}

			bool success = false;
			if(binders != null && binders.Length > 0)
			{
				for(int i = 0; i < binders.Length; i++)
				{
					MVFastFinishBinder binder = binders[i];
					if(binder.OnTouch(new SVTapEvent(new TapGesture())))
					{
						success = true;
						break;
					}
				}
			}

			// No binder accepted the tap, so there is no pick window to guide and the action
			// completes at once.
			if(!success)
			{
				_isComplete = true;
				return;
			}

			PickWindow currentPickWindow = PickWindowManager.Instance.currentWindow();
			if(currentPickWindow != null)
			{
				// Removing before adding keeps ActionSatisfied subscribed exactly once if this
				// window was hooked before.
				currentPickWindow.DismissAction -= fqfs.ActionSatisfied;
				currentPickWindow.DismissAction += fqfs.ActionSatisfied;
				fqfs.forcePhase("tap", currentPickWindow.gameObject.name);

				GameObject pickWindowGO = PickWindowManager.Instance.pickUIElement;
				if(pickWindowGO)
				{
					Collider[] colliders = pickWindowGO.GetComponentsInChildren<Collider>(true);
					foreach(Collider c in colliders)
					{
						if(c.gameObject.name == btnName)
						{
							_target = c.gameObject;
							BouncyArrow.AttachArrow(c.gameObject, BouncyArrow.ArrowDirection.Left, 0.1f, 0.0f, BouncyArrow.ArrowStyle.TapXL);
						}
					}
				}
			}

			ForcedQuestZaldeLin.callback = onFinish;
		}
		else
		{
			GameProtoActions.LogError("ForceFastFinishAction could not find target game object: " + itemName);
			return;
		}
	}

	private void onFinish()
	{
		BouncyArrow.RemoveArrow();
		PickWindow pw = PickWindowManager.Instance.currentWindow();
		if(pw != null)
		{
			pw.DismissAction -= fqfs.ActionSatisfied;
		}
		_isComplete = true;
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		if(_hasStarted && _target != null)
		{
			_target.SendMessage("OnClick");
		}
	}
}
