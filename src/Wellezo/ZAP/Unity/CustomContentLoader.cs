using System;
using System.Collections.Generic;
using System.Text;

namespace Wellezo.ZAP.Unity {
  public class CustomContentLoader {
    /**
      * Lookup table of existing loaders. These objects need to live after method returns from the native call.
      */
    static WeakReferenceMap<CustomContentLoader> ExistingLoaders = new WeakReferenceMap<CustomContentLoader>();

    /**
      * Generated handle to the native object.
      */
    internal NativeInterface.NativeHandle Handle;
    /** 
      * Flag set after Dispose is called.
      */
    bool disposed = false;

    /**
      * Creates a new CustomContentLoader instance
      */
    public CustomContentLoader() {
      Handle = NativeInterface.CreateCustomContentLoader();
      // Loaders are held weakly, so the caller must keep a reference until its events arrive.
      // Otherwise the messages are dropped.
      ExistingLoaders.Add(Handle, this);
    }

    /**
      * Call to fetch custom content from the ad network if content is available.
      * The Custom Content should be shown in place of a normal ad in the slot passed as parameter.
      * ContentFailedToLoad will be called if connection fails or if there is no aditional Custom Content.
      */
    public void loadCustomContent(string adSlotName) {
      NativeInterface.LoadCustomContent(Handle, adSlotName);
    }

    // Event delegate types
    public class ContentLoadedEventArgs : EventArgs {
      /**
      * AdSlot of the ad
      */
      public string adSlotName { get; internal set; }
      /**
        * Custom Content objects
        */
      public CustomContent[] customContents { get; internal set; }
      /**
        * Error message explaining why content could not be loaded
        */
      public string errorMessage { get; internal set; }
    }

    public class ClickEventArgs : EventArgs {
      /**
      * AdSlot of the ad
      */
      public string adSlotName { get; internal set;}
      /**
        * Line-item ID of the campaign
        */
      public string lineItemId { get; internal set; }
      /**
        * URL of the image being clicked on
        */
      public string urlString { get; internal set; }
      /**
        * Error message explaining why the URL could not be open
        */
      public string errorMessage { get; internal set;}
    }
    /**
      * Indicates the requested Custom Content has been loaded. The query result will contain tracking information
      * for each CustomContent object found. Custom Content is the data that can be used to display something
      * other than a standard ad. 
      * @param CustomContentLoader The CustomContentLoader that made the request associated with this continuation.
      * @param ContentLoadedEventArgs The customContents found ( if any )
      */
    public event EventHandler<ContentLoadedEventArgs> ContentLoaded;

    /**
      * Indicates the requested Custom Content failed to load.
      */
    public event EventHandler<ContentLoadedEventArgs> ContentFailedToLoad;

    /**
      * Indicates the handled click has successfully opened the web browsing view. Once this event is raised the app should
      * suspend normal processing until iAePluginHandleClickedFailed or iAePluginHandleClickedSucceeded methods.
      * @param ClickEventArgs Containing clicked content details (Ad slot, url and campaign info)
      */
    public event EventHandler<ClickEventArgs> HandledClick;

    /**
      * Indicates the handled click has failed to open the web browsing view. This method is invoked when HandledClick is return NO
      * or if there is a timeout. 
      * @param ClickEventArgs Containing clicked content details (Ad slot, url and campaign info)
      */
    public event EventHandler<ClickEventArgs> FailedHandleClick;

    // Parses the customcontent objects from the ADTapp
    public ContentLoadedEventArgs CreateCustomContent(string message) {

      // Expected format "handle|slot|item|item...". Entries from index 2 onward are content items.
      string[] tappResponse = message.Split('|');

      // For example, "h|slot|a|b" gives two items. A message with only a handle leaves the count
      // at -1, and creating the array then throws.
      int customContentSize = tappResponse.Length-2;
      CustomContent[] ccArray = new CustomContent[customContentSize];

      // One TAPP may contain one or more Custom Content objects.
      for (int i = 2; i < tappResponse.Length; i++) {

        // Parses the lineItemId, slotName, payload string.
        // lineItemId:slotName:payloadString
        // Where payloadString is the base64 encoded contents of the payload Json.
        // The payload string is already percent (or URL) encoded so this will
        // be inherently safe with this string delimiter of |.
        // Also we kow that the payloadString will not have a ":" in it as it is base64 encoded.
        string[] customContent = tappResponse[i].Split(':');

        // Base64decode the JSON Payload.
        string jsonPayload = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(customContent[2]));

        // Call CustomContent constructor 
        CustomContent customContentObj = new CustomContent(this, customContent[0], customContent[1], jsonPayload);
        ccArray[i-2] = customContentObj;
      }
      // The slot name is not set here. The caller fills adSlotName from field 1.
      return new ContentLoadedEventArgs() {
        customContents = ccArray
      };
    }

    /**
     * Native SDK message types
     */
    internal enum NativeMessageType {
      ContentLoaded,
      ContentFailedToLoad,
      HandledClick,
      FailedHandleClick,
    }

    /**
      * Raises CustomContentLoader event for corresponding native message
      */

    // The top-level event responders must ( at least on iOS ) not allow a C exception to be raised,
    // so we return strings for all errors. Then in the native code, an NSException is thrown
    // in a platform safe way.
    static internal void RaiseEventForNativeMessage(string message, NativeMessageType type) {

      string[] tappResponse = message.Split('|');
      NativeInterface.NativeHandle handle = NativeInterface.NativeHandle.CreateWithNativeMessage(tappResponse[0]);
      CustomContentLoader loader = ExistingLoaders.Get(handle);

      if (loader != null) {
        switch (type) {
        case NativeMessageType.ContentLoaded:
          if (loader.ContentLoaded != null) {
            // Content objects are built only when a handler is attached, so nothing is created for
            // a loader with no listener.
            ContentLoadedEventArgs args = loader.CreateCustomContent(message);
            args.adSlotName = tappResponse[1];
            loader.ContentLoaded(loader, args);
          }
          break;
        case NativeMessageType.ContentFailedToLoad:
          if (loader.ContentFailedToLoad != null) {
            ContentLoadedEventArgs args = new ContentLoadedEventArgs (){
              adSlotName = tappResponse[1],
              errorMessage = tappResponse[2]
              };

            loader.ContentFailedToLoad(loader, args);
          }
          break;
        case NativeMessageType.FailedHandleClick:
          {
            if (loader.FailedHandleClick != null) {

              // FailedHandleClick has no legitimate failure path, it will always
              // be called with errors set.!
              ClickEventArgs ev = new ClickEventArgs();
              // Fields are filled only for exactly five parts. Any other count raises the event
              // with all fields null.
              if (tappResponse.Length == 5) {
                ev.adSlotName = tappResponse[1];
                ev.lineItemId = tappResponse[2];
                ev.urlString = tappResponse[3];
                ev.errorMessage = tappResponse[4];
              }
              loader.FailedHandleClick(loader, ev);
            }
            break;
          }
        case NativeMessageType.HandledClick:
          {
            if (loader.HandledClick != null) {

              // All three of the customContent params will be populated in a legitimate handled-click.
              ClickEventArgs ev = new ClickEventArgs();
              // Fields are filled only for exactly four parts. A URL containing '|' gives more
              // parts, and the event then carries empty args.
              if (tappResponse.Length == 4) {
                ev.adSlotName = tappResponse[1];
                ev.lineItemId = tappResponse[2];
                ev.urlString = tappResponse[3];
              }
              loader.HandledClick(loader, ev);
            }
            break;
          }
        }
      }
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    void Dispose(bool disposing) {
      if(!disposed) {
        if (disposing) {
          NativeInterface.DestroyCustomContentLoader(Handle);
          ExistingLoaders.Remove(Handle);
          // disposed is set only when disposing is true. No finalizer calls the false path.
          disposed = true;
        }
      }
    }
  }
}
