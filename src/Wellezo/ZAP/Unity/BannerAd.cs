using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wellezo.ZAP.Unity {
  /**
    * Wrapper for Native SDK BannerAd object
    */
  public class BannerAd : IDisposable {
    /**
      * Lookup table of existing BannerAd objects.
      */
    static WeakReferenceMap<BannerAd> ExistingBanners = new WeakReferenceMap<BannerAd>();

    /**
     * Native SDK message types
     */
    internal enum NativeMessageType {
      AdDisplayed,
      AdClicked,
      AdFailedToDisplay,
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
      * Flag set after Dispose is called.
      */
    bool disposed = false;

    /**
      * Creates a new BannerAd instance
      * @param slotName Name of slot
      */
    public BannerAd(string slotName) {
      Handle = NativeInterface.CreateBannerAd(slotName);
      // Registering by handle lets native messages find this object. The map holds it only weakly,
      // so a banner the game drops stops getting events.
      ExistingBanners.Add(Handle, this);
    }

    /**
      * Destructor.  Dispose should be explicitly called to properly release resources.
      */
    ~BannerAd() {
      // The finalizer only logs. It never destroys the native banner, so only an explicit Dispose
      // frees it.
      Logger.LogWarning("Dispose() has not been called.  This BannerAd object is leaking.");
    }

    /**
      * Releases resources held by the native BannerAd instance.  Should be explicitly
      * called to properly release resources and prevent leaks.
      */
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /**
      * Indicates an ad is displayed.
      */
    public event EventHandler AdDisplayed;
    /**
      * Indicates an ad is clicked.
      */
    public event EventHandler AdClicked;
    /**
      * Indicates an ad has failed to display.
      */
    public event EventHandler AdFailedToDisplay;

    /**
      * Sets the position of the BannerAd. 
      * @param x Distance from left side of screen
      * @param y Distance from top of screen
      * @param width BannerAd width
      * @param height BannerAd height
      */
    public void SetPosition(int x, int y, int width, int height) {
      NativeInterface.SetBannerAdPosition(Handle, x, y, width, height);        
    }

    /**
      * Shows the BannerAd.
      */
    public void Show() {
      NativeInterface.ShowBannerAd(Handle);        
    }

    /**
      * Hides the BannerAd.
      */
    public void Hide() {
      NativeInterface.HideBannerAd(Handle);        
    }

    /**
     * Releases resources held by the native BannerAd instance.
     * @param disposing true if called via Dispose()
     */
    private void Dispose(bool disposing) {
      if (!disposed) {
        // Destroys the native banner whether or not disposing is true. The flag keeps a second
        // Dispose from destroying the same handle twice.
        NativeInterface.DestroyBannerAd(Handle);
        ExistingBanners.Remove(Handle);
        disposed = true;
      }
    }

    /**
      * Raises global BannerAd event for corresponding native message
      * @param message The native message
      * @param type The message type
      */
    internal static void RaiseEventForNativeMessage(string message, NativeMessageType type) {
      // The first colon field is the handle. Only the memory threshold message reads a second
      // field, the stage, so a message without one throws there.
      string[] parts = message.Split(':');
      NativeInterface.NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage(parts[0]);
      BannerAd localBanner = ExistingBanners.Get(handle);
      // Messages for banners that were disposed or collected are dropped without any event.
      if (localBanner != null) {
        switch (type) {
          case NativeMessageType.AdDisplayed:
            if (localBanner.AdDisplayed != null) {
              localBanner.AdDisplayed.Invoke(localBanner, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdClicked:
            if (localBanner.AdClicked != null) {
              localBanner.AdClicked.Invoke(localBanner, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdFailedToDisplay:
            if (localBanner.AdFailedToDisplay != null) {
              localBanner.AdFailedToDisplay.Invoke(localBanner, EventArgs.Empty);
            }
            break;
          case NativeMessageType.AdFailedMemoryThreshold:
            if (localBanner.AdFailedMemoryThreshold != null) {
              localBanner.AdFailedMemoryThreshold(localBanner, parts[1]);
            }
            break;
        }
      }
    }
  }
}
