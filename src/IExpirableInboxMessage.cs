/// <summary>
/// Interface implemented by an inbox #messages that may expire
/// </summary>
public interface IExpirableInboxMessage {
	/// <summary>
	/// Check the value of this to determine whether the timer should be shown or not.
	/// </summary>
	bool DoesExpire {
		get;
	}

	/// <summary>
	/// If DoesExpire as true, this value represents the number of seconds that this message will still be active in the inbox
	/// </summary>
	int SecondsUntilExpiry {
		// As an int, the longest countdown is 2,147,483,647 seconds, about 68 years.
		get;
	}
}
