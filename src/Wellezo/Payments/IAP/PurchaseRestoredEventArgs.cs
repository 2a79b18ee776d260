/*
 * Event data carrying a single flag that tells whether a purchase was restored.
 */
using System;

namespace Wellezo.Payments.IAP
{
	public class PurchaseRestoredEventArgs : EventArgs
	{
		public PurchaseRestoredEventArgs(bool restored)
		{
			Restored = restored;
		}

		public bool Restored { get; private set; }
	}
}
