using System;
using System.Collections.Generic;

namespace Wellezo.ZAP.Unity {
  /**
    * Wrapper for Native SDK CustomContent object
    */
  public class CustomContent : IDisposable {
    /**
      * Line-item ID of the campaign
      */
    public string lineItemId {
      get; private set;
    }
    /**
      * Slot name
      */
    public string slotName {
      get; private set;
    }
    /**
      * Payload Dictionary
      */
    public string JSONPayloadString {
      get; private set;
    }
    /** 
      * Flag set after Dispose is called.
      */
    bool disposed = false;

    // The CustomContentLoader that created this CustomContent.
    CustomContentLoader mLoader;

    /**
      * Creates a new CustomContent instance
      */
    internal CustomContent(CustomContentLoader loader, string lineItemId, string slotName, string payloadString) {
      // The loader reference is kept so every tracking call can pass the loader's native handle.
      mLoader = loader;
      JSONPayloadString = payloadString;
      this.lineItemId = lineItemId;
      this.slotName = slotName;
    }

    /**
      * Destructor.  Dispose should be explicitly called to properly release resources.
      */
    ~CustomContent() {
      Logger.LogWarning("Dispose() has not been called. The Custom Content object is leaking.");
    }

    /**
      * Releases resources held by the native CustomContent instance.  Should be explicitly
      * called to properly release resources and prevent leaks.
      */
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /**
      * Releases resources held by the native CustomContent instance.
      * @param disposing true if called via Dispose()
      */
    void Dispose(bool disposing) {
      if (!disposed) {
        if (disposing) {
          // Native content is addressed by the loader handle plus line item id, so this needs
          // mLoader to still exist. The finalizer only logs and frees nothing.
          NativeInterface.DestroyCustomContent(mLoader.Handle, lineItemId);
        }
        disposed = true;
      }
    }

    /**
    * Call when the user clicked on the CustomContent.
    * @param url The URL of the image being clicked.
    */
    public void TrackClicked(string url) {
      // Tracks the click only. TrackAndHandleClicked also hands the click to the native SDK to
      // open.
      NativeInterface.TrackClickedCustomContent(mLoader.Handle, lineItemId, url);
    }

    /**
      * Call when the user interacted with the Custom Content (for example, clicked on an advertisement).
      * Once this method is called, the SDK has control and will launch a web browser, safari, or app
      * store to finish the advertisement.
      * @param url The URL of the image being viewed.
      */
    public void TrackAndHandleClicked(string url) {
      NativeInterface.HandleAndTrackClickedCustomContent(mLoader.Handle, lineItemId, url);
    }

    /**
      * Call when the Custom Content is available and displayed.
      */
    public void TrackDisplayed() {
      NativeInterface.TrackDisplayedCustomContent(mLoader.Handle, lineItemId);
    }

    /**
      * Call when the Custom Content has failed to display.
      * @param message An optional error message.
      */
    public void TrackFailedToDisplay(string message) {
      NativeInterface.TrackFailedToDisplayCustomContent(mLoader.Handle, lineItemId, message);
    }
  }
}
