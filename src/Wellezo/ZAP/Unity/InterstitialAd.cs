using System;
using UnityEngine;

namespace Wellezo.ZAP.Unity {
  /** 
    * Wrapper for native SDK InterstitialAd object
    */
  public class InterstitialAd : IDisposable {
    /**
      * Lookup table of existing InterstitialAd objects
      */
    static WeakReferenceMap<InterstitialAd> ExistingInterstitials = new WeakReferenceMap<InterstitialAd>();

    /**
     * Native SDK message types
     */
    internal enum NativeMessageType {
      AdLoaded,
      AdDisplayed,
      AdClicked,
      AdDismissed,
      AdSkipped,
      AdFailedToDisplay,
      AdFailedToLoad,
      AdFailedMemoryThreshold
    }

    /**
      * Delegate for AdFailedMemoryThreshold events
      * @param stage zero-indexed memory event stage
      */
    public delegate void HandlerAdFailedMemoryThreshold(object sender, string stage);
    /**
      * Handler for HandlerAdFailedMemoryThreshold events
      */
    public event HandlerAdFailedMemoryThreshold AdFailedMemoryThreshold;

    /**
      * Generated handle to the native object.
      */
    NativeInterface.NativeHandle Handle;
    /**
      * Flag set after Dispose is called
      */
    bool disposed = false;

    /**
      * Creates a new InterstitialAd instance
      * @param slotName Name of slot
      */
    public InterstitialAd(string slotName) {
      Handle = NativeInterface.CreateInterstitialAd(slotName);
      // Registered by handle and held weakly, so the game must keep the interstitial referenced to
      // receive its load and display events.
      ExistingInterstitials.Add(Handle, this);
    }
    
    /**
      * Destructor.  Dispose should be explicitly called to properly release resources.
      */
    ~InterstitialAd() {
      // The finalizer only logs and never destroys the native ad, so only an explicit Dispose
      // frees it.
      Logger.LogWarning("Dispose() has not been called.  This InterstitialAd object is leaking.");
    }

    /**
      * Releases resources held by the native InterstitialAd instance.  Should be explicitly
      * called to properly release resources and prevent leaks.
      */
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /**
      * Indicates an ad has successfully loaded.
      */
    public event EventHandler AdLoaded;
    /**
      * Indicates an ad is displayed.
      */
    public event EventHandler AdDisplayed;
    /**
      * Indicates an ad is clicked.
      */
    public event EventHandler AdClicked;
    /**
      * Indicates an ad was dismissed.
      */
    public event EventHandler AdDismissed;
    /**
      * Indicates an ad was skipped.
      */
    public event EventHandler AdSkipped;
    /**
      * Indicates an ad has failed to display.
      */
    public event EventHandler AdFailedToDisplay;
    /**
      * Indicates an ad has failed to load.
      */
    public event EventHandler AdFailedToLoad;

    /**
      * Forces the native InterstitialAd instance to load a new ad.
      */
    public void Precache() {
      NativeInterface.PrecacheInterstitialAd(Handle);
    }

    /**
      * Indicates whether an ad is available to display
      * @return true if an InterstitialAd ad is available, false otherwise
      */
    public bool Available { get {
      // Asks the native side on every read, so the result can change between calls.
      return NativeInterface.InterstitialAdIsAvailable(Handle);
    } }

    /**
      * Gets the offer image url from the ad
      * @return value set to the tapp field offerImageUrl
      */
    public string OfferImageUrl { get {
      return NativeInterface.InterstitialAdOfferImageUrl(Handle);
    } }

    /**
      * Shows the ad to the user.  The events of this instance can
      * be used to receive lifetime events.
      */
    public void Show() {
      NativeInterface.ShowInterstitialAd(Handle);        
    }

    /**
     * Releases resources held by the native InterstitialAd instance.
     * @param disposing true if called via Dispose()
     */
    private void Dispose(bool disposing) {
      if (!disposed) {
        // Destroys the native ad and removes it from the lookup. The disposed flag stops a second
        // destroy of the same handle.
        NativeInterface.DestroyInterstitialAd(Handle);
        ExistingInterstitials.Remove(Handle);
        disposed = true;
      }
    }

    /**
      * Raises global InterstitialAd event for corresponding native message
      * @param message The native message
      * @param type The message type
      */
    internal static void RaiseEventForNativeMessage(string message, NativeMessageType type) {
      // The first colon field is the handle. Only AdFailedMemoryThreshold reads parts[1], the
      // stage, so a message without it throws there.
      string[] parts = message.Split(':');
      NativeInterface.NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage(parts[0]);
      InterstitialAd localInterstitial = ExistingInterstitials.Get(handle);
      // Messages for disposed or collected interstitials are dropped without any event.
      if (localInterstitial != null) {
        switch (type) {
          case NativeMessageType.AdLoaded:
            if (localInterstitial.AdLoaded != null) {
              localInterstitial.AdLoaded.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdDisplayed:
            if (localInterstitial.AdDisplayed != null) {
              localInterstitial.AdDisplayed.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdClicked:
            if (localInterstitial.AdClicked != null) {
              localInterstitial.AdClicked.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdDismissed:
            if (localInterstitial.AdDismissed != null) {
              localInterstitial.AdDismissed.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdSkipped:
            if (localInterstitial.AdSkipped != null) {
              localInterstitial.AdSkipped.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdFailedToDisplay:
            if (localInterstitial.AdFailedToDisplay != null) {
              localInterstitial.AdFailedToDisplay.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdFailedToLoad:
            if (localInterstitial.AdFailedToLoad != null) {
              localInterstitial.AdFailedToLoad.Invoke(localInterstitial, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdFailedMemoryThreshold:
            if (localInterstitial.AdFailedMemoryThreshold != null) {
              localInterstitial.AdFailedMemoryThreshold(localInterstitial, parts[1]);
            }
            break;
        }
      }
    }
  }
}
