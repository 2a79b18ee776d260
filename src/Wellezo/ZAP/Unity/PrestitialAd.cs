using System;

namespace Wellezo.ZAP.Unity
{
	/// <summary>
	/// A PrestitialAd is a pre-cached Interstitial (video) Ad that is shown to the
	/// user for Prestitial. It has no other features.
	/// </summary>
	public class PrestitialAd : IDisposable
	{
		/// <summary>
		/// The members must stay in step with the handlers in NativeMessageReceiver.
		/// AdFailedMemoryThreshold is the only one that reads a second message field.
		/// </summary>
		internal enum NativeMessageType {
			AdLoaded, AdDisplayed, AdClicked, AdDismissed,
			AdSkipped, AdFailedToDisplay, AdFailedToLoad,
			AdFailedMemoryThreshold,
		}

		/// <summary>
		/// A weak-reference map of existing PrestitialAd objects.  The surface
		/// C++ implementation uses opaque NativeHandles, and we need a mapping
		/// back to C# event-handling objects in order to raise them.
		/// </summary>
		private static WeakReferenceMap<PrestitialAd> ExistingPrestitials =
			new WeakReferenceMap<PrestitialAd>();

		/// <summary>
		/// This handle is the key in ExistingPrestitials. Native messages find this object only
		/// while the entry exists and the object has not been collected.
		/// </summary>
		private NativeInterface.NativeHandle Handle;
		private bool disposed = false;

		/// <summary>
		/// Construct a PrestitialAd instance.  Each Prestitial Ad may only be
		/// shown a single time.
		/// </summary>
		public PrestitialAd(String slotName)
		{
			// The object is registered under its handle right after creation. WeakReferenceMap.Add
			// skips a Zero handle, so an ad whose creation returned Zero never receives events.
			this.Handle = NativeInterface.CreatePrestitialAd(slotName);
			ExistingPrestitials.Add(this.Handle, this);
		}

		/// <summary>
		/// Finalizer that does nothing but warn that Dispose() was not called.
		/// Any place that the finalizer is executing is a failure to release a
		/// PrestitialAd after it is finished.
		/// </summary>
		~PrestitialAd()
		{
			// This finalizer does not release the native ad. It only logs, so a missed Dispose
			// leaves the native side allocated.
			Logger.LogWarning("Dispose() has not been called.  This PrestitialAd object is leaking.");
		}

		/// <summary>
		/// Call when you are finished with this PrestitialAd to RECLAIM MEMORY.
		/// Failure to call this for every PrestitialAd you create will result in
		/// a memory leak.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			// Dispose(true) has already released the native side, so the warning finalizer has
			// nothing left to report.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Precache the destination URI for the Prestitial.
		/// </summary>
		public void Precache()
		{
			NativeInterface.PrecachePrestitialAd(this.Handle);
		}

		/// <summary>
		/// Delegate for Prestitial ad events.
		/// </summary>
		public event EventHandler AdLoaded, AdDisplayed, AdClicked,
			AdDismissed, AdSkipped, AdFailedToDisplay, AdFailedToLoad;

		public delegate void HandlerAdFailedMemoryThreshold(object sender, string stage);
		public event HandlerAdFailedMemoryThreshold AdFailedMemoryThreshold;

		/// <summary>
		/// Whether or not this Prestitial is available to be shown.
		/// </summary>
		public bool Available
		{
			get { return NativeInterface.PrestitialAdIsAvailable(this.Handle); }
		}

		/// <summary>
		/// Show the Prestitial message to the user.  This should be done
		/// immediately after the AdLoaded event is received.
		/// </summary>
		public void Show()
		{
			NativeInterface.ShowPrestitialAdIfAvailable(this.Handle);
		}

		/// <summary>
		/// Shared implementation of IDisposable.
		/// </summary>
		private void Dispose(bool disposing) {
			// A repeat Dispose is a no-op, so the native ad is never destroyed twice.
			if (disposed) return;
			NativeInterface.DestroyPrestitialAd(this.Handle);
			// Removing the map entry stops later native messages for this handle from reaching a
			// disposed object.
			ExistingPrestitials.Remove(this.Handle);
			disposed = true;
		}

		internal static void
		RaiseEventForNativeMessage(String message, NativeMessageType type)
		{
			// The message is read as "handle[:extra]". For example, "1234:load" gives the handle
			// text "1234" and the extra field "load".
			String[] components = message.Split(':');
			NativeInterface.NativeHandle handle =
				NativeInterface.NativeHandle.CreateWithNativeMessage(components[0]);
			// This is null when the ad was disposed, collected, or never registered. In that case
			// the message is silently dropped.
			PrestitialAd prestital = ExistingPrestitials.Get(handle);
			if (prestital != null) {
				switch (type) {
				case NativeMessageType.AdLoaded:
					if (prestital.AdLoaded != null) prestital.AdLoaded(prestital, EventArgs.Empty);
					break;
				case NativeMessageType.AdDisplayed:
					if (prestital.AdDisplayed != null) prestital.AdDisplayed(prestital, EventArgs.Empty);
					break;
				case NativeMessageType.AdClicked:
					if (prestital.AdClicked != null) prestital.AdClicked(prestital, EventArgs.Empty);
					break;
				case NativeMessageType.AdDismissed:
					if (prestital.AdDismissed != null) prestital.AdDismissed(prestital, EventArgs.Empty);
					break;
				case NativeMessageType.AdSkipped:
					if (prestital.AdSkipped != null) prestital.AdSkipped(prestital, EventArgs.Empty);
					break;
				case NativeMessageType.AdFailedToDisplay:
					if (prestital.AdFailedToDisplay != null) prestital.AdFailedToDisplay(prestital, EventArgs.Empty);
					break;
				case NativeMessageType.AdFailedToLoad:
					if (prestital.AdFailedToLoad != null) prestital.AdFailedToLoad(prestital, EventArgs.Empty);
					break;
				// This case requires a second ':' field in the message. Without one, reading
				// components[1] throws IndexOutOfRangeException.
				case NativeMessageType.AdFailedMemoryThreshold:
					if (prestital.AdFailedMemoryThreshold != null) prestital.AdFailedMemoryThreshold(prestital, components[1]);
					break;
				default:
					break;
				}
			}
		}

	} // end of class PrestitialAd

} // end of namespace Wellezo.ZAP.Unity
