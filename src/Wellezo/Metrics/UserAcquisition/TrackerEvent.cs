namespace Wellezo.Metrics.UserAcquisition
{
	/// <summary>
	/// Describes the possible events for a client to track.
	/// 
	/// The client triggers events to be tracked in MixPanel. Few events are tracked at the platform layer, but a few of them
	/// are defined here.
	/// </summary>
	public enum TrackerEvent
	{
		/// <summary>
		/// Denotes an Open session or a Reopen session.  The client has some logic around assigning this so implement as
		/// such on a per application basis.
		/// </summary>
		AppOpen                         = 1,
		
		/// <summary>
		/// Denotes to this port of the ZDC that the user was registered or unregistered.  Not used, because the Wellezo
		/// services handle it as a result of registering in the user's CView() and CViewZID() rows in the database.
		/// </summary>
		Registration                    = 2,
		
		/// <summary>
		/// Denotes a First Time User Experience complete. 
		/// </summary>
		FTUEComplete                    = 3,
		
		/// <summary>
		/// Denotes a game border cross (upgraded Installer, etc).  The client has some logic around assigning this so implement as
		/// such on a per application basis.
		/// </summary>
		GameUpdated                     = 4,
		
		/// <summary>
		/// Internally used by the platform layer.  Used when CZStore purchase passed to Mixpanel.
		/// </summary>
		Purchase                        = 5,	   
		
		/// <summary>
		/// Internally used by the platform layer.  Used when CZStore purchase failed to Mixpanel.
		/// </summary>
		PurchaseFailed                  = 6,
		
		/// <summary>
		/// Internally used by the platform layer.  Used when CZStore purchase was unknown to Mixpanel?
		/// </summary>
		PurchaseUnknown                 = 7,
		
		/// <summary>
		/// Internally used by the platform layer.  Used when IAB verification failed by CZStore purchase was sent to Mixpanel.
		/// </summary>
		PurchaseNotVerified             = 8,
		
		/// Purchase Passed will only be sent if IAB verification passed CZStore purchase was sent to Mixpanel.  
		/// The client only determined a verified IAB receipt.  
		/// Purchase and PurchaseUnknown can be sent with or without IAB verification.
		
		/// <summary>
		/// Divides the events: those at or below it need no event token of their own.
		/// </summary>
		__Optional                      = 0,
		
		TutorialComplete                = -1000,	// Not Used
		/// <summary>
		/// The unused events sit in a negative block counting up from -1000, so they can never
		/// clash with the live values 1 to 8.
		/// </summary>
		LeveledUp                       = -999,		// Not Used
		/// <summary>
		/// Each level milestone is its own value rather than one event with a level parameter.
		/// </summary>
		Level5Complete                  = -998,		// Not Used
		Level10Complete                 = -997,		// Not Used
		/// <summary>
		/// The note above describes when PurchasePassed would be sent. Purchase and PurchaseUnknown
		/// can be sent with or without verification.
		/// </summary>
		PurchasePassed                  = -996,		// Not Used
	}
}
