using System;

/// <summary>
/// Interface implemented by an inbox message that can be accepted
/// </summary>
public interface IAcceptableGiftInboxMessage {
	/// <summary>
	/// Open the provided gift message
	/// </summary>
	/// <param name="callback">callback triggered after the gift is accepted succesfully;</param>
	void AcceptGift( Action<bool> callback = null );

	/// <summary>
	/// The reward object, containing the item id and the amount
	/// </summary>
	ItemReward Reward {
		// Get-only, so callers cannot replace the reward through this interface.
		get;
	}

	/// <summary>
	/// The reason string, used for tracking awarded items (FZX-6169)
	/// </summary>
	string Reason {
		// Get-only; callers read the reason but cannot set it.
		get;
	}
}
