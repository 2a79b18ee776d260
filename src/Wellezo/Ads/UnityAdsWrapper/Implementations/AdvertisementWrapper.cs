using UnityEngine.Advertisements;

namespace Wellezo.Ads.UnityAdsWrapper.Implementations
{
  /// <summary>
  /// Static facade over Unity Ads. When Overloader is set, every call goes to it instead of the
  /// real SDK.
  /// </summary>
  public static class AdvertisementWrapper
  {
    /// <summary>
    /// This is a single static slot shared process-wide, so a test that sets it must reset it to
    /// null afterwards, or later callers will keep hitting the stub.
    /// </summary>
    internal static AdvertisementWrapper.OverloaderBase Overloader { get; set; }

    // The below is pattered off the actual UnityEngine.Advertisements.Advertisement object 
    //  and basically overloads it, but allows for testing
    //  when actually using the actual UnityEngine.Advertisements.Advertisement object.

    // These are marked as internal since the consuming app never has a reason
    //  to actually use these forward calling wrapper functions when using the REAL unity object
    #region Unity_Static_Wrappers
    internal static bool isSupported
    {
      get
      {
        if (Overloader != null)
        {
          return Overloader.isSupported;
        }
        else
        {
          return UnityEngine.Advertisements.Advertisement.isSupported;
        }
      }
    }

    internal static bool isInitialized
    {
      get
      {
        if (Overloader != null)
        {
          return Overloader.isInitialized;
        }
        else
        {
          return UnityEngine.Advertisements.Advertisement.isInitialized;
        }
      }
    }

    internal static void Initialize(string gameId, bool testMode)
    {
      if (Overloader != null)
      {
        Overloader.Initialize(gameId, testMode);
      }
      else
      {
        UnityEngine.Advertisements.Advertisement.Initialize(gameId, testMode);
      }
    }

    internal static UnityEngine.Advertisements.PlacementState GetPlacementState(string placementId)
    {
      if (Overloader != null)
      {
        return Overloader.GetPlacementState(placementId);
      }
      else
      {
        return UnityEngine.Advertisements.Advertisement.GetPlacementState(placementId);
      }
    }

    internal static void Show(string placementId, UnityEngine.Advertisements.ShowOptions showOptions)
    {
      if (Overloader != null)
      {
        Overloader.Show(placementId, showOptions);
      }
      else
      {
        UnityEngine.Advertisements.Advertisement.Show(placementId, showOptions);
      }
    }
    #endregion

    // Overloader pattern that allows static calls to be replaced in unit tests
    public abstract class OverloaderBase
    {
      public abstract bool isSupported { get; }
      public abstract bool isInitialized { get; }
      public abstract void Initialize(string gameId, bool testMode);
      public abstract PlacementState GetPlacementState(string placementId);
      public abstract void Show(string placementId, ShowOptions showOptions);
    }
  }
}
