/*
 * Wraps a ProtoAvatar with a lock state, a resolved currency item, a visibility flag and an icon
 * that can be swapped for the player's default picture; SetState updates the state and notifies
 * StateChanged listeners.
 */
using UnityEngine;

public class CustomAvatar
{
	public enum AVATARSTATE
	{
		LOCKED,
		UNLOCKED,
		SELECTED
	}

	private ProtoAvatar avatar;
	private string _icon;

	public CustomAvatar(ProtoAvatar a, AVATARSTATE s = AVATARSTATE.LOCKED)
	{
		avatar = a;

		// The currency item is looked up only when the avatar names a currency; otherwise
		// CurrencyItem stays null.
		if(!string.IsNullOrEmpty(a.currency))
			CurrencyItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(a.currency);

		_icon = a.icon;

		// Visibility is fixed at construction from the unlock expression.
		IsVisible = a.unlockExpression.EvaluateOrDefault(false);

		State = s;
	}

	public string id
	{
		get{return avatar.id;}
	}

	public int Amount
	{
		get{return avatar.amount;}
	}

	public string Icon
	{
		get{return _icon;}
	}

	public event System.Action StateChanged;

	public bool IsVisible
	{
		private set;
		get;
	}

	public AVATARSTATE State
	{
		private set;
		get;
	}

	public ProtoInventoryItem CurrencyItem
	{
		private set;
		get;
	}

	public void RaiseStateChanged()
	{
		if(StateChanged != null)
			StateChanged();
	}

	public void SetState(AVATARSTATE s)
	{
		State = s;
		RaiseStateChanged();
	}

	public void SetDefaultIcon()
	{
		Friend player = SocialManager.Instance.PlayerAsFriend;
		if(player != null)
		{
			_icon = player.GetMappedDefaultPictureIcon();
		}
	}
}
