/*
 * Abstract base for a quest dialog, configured through Setup.
 */
using UnityEngine;

public abstract class SVQuestDialog : MonoBehaviour
{
	public abstract void Setup(ProtoQuest quest, SVQuestDialogType dialogType, System.Action closeCallback);
}
