/*
 * Tracks one Unity Ads show attempt for a placement, recording the start time and a new attempt id
 * when it is created. The ads callback later passes the Unity result to OnResultReceived. That
 * method maps the result to the wrapper's own result, logs one show_ad count through the tracking
 * service and then calls the stored callback with this object. The current UTC time comes from a
 * delegate given at construction.
 */
using System;
using Wellezo.Core.ZLogger;
using Wellezo.Ads.UnityAdsWrapper.Adapters;
using Wellezo.Ads.UnityAdsWrapper.Adapters.Implementations;
using DravalinTrackServiceAdapter = Wellezo.Ads.UnityAdsWrapper.Adapters.Implementations.DravalinTrackServiceAdapter;

namespace Wellezo.Ads.UnityAdsWrapper
{
  public class AdResult
  {
    public readonly string PlacementId;
    public readonly AttemptId AttemptId;

    private readonly UnityAdsServiceBase.AdResultDelegate mAdResultCallback;
    private readonly TrackServiceBase mTrackService;
    private readonly Func<DateTime> mUtcNowDelegate;
    private ShowResult mShowResult;
    private bool mResultReceived;
    private DateTime mStarted;

    internal AdResult(TrackServiceBase trackService, string placementId, UnityAdsServiceBase.AdResultDelegate adResultCallback, Func<DateTime> utcNowDelegate)
    {
      mTrackService = trackService;
      this.PlacementId = placementId;
      this.mAdResultCallback = adResultCallback;
      mUtcNowDelegate = utcNowDelegate;
        
      AttemptId = new AttemptId();
      mStarted = utcNowDelegate();
    }

    public ShowResult ShowResult
    {
      get
      {
        // Reading this before the result arrives logs an error and reports Failed, so ShouldGrant
        // stays false until then.
        if (!mResultReceived)
        {
          Log<AdResult>.Error("Accessing ShowResult before the OnResultReceived() callback.");
          return ShowResult.Failed;
        }

        return mShowResult;
      }
      private set { mShowResult = value; }
    }

    public bool ShouldGrant
    {
      get { return ShowResult == ShowResult.Finished; }
    }

    internal void OnResultReceived(UnityEngine.Advertisements.ShowResult unityAdsShowResult)
    {
      // Set first, so the callback invoked at the end reads the mapped result instead of the
      // Failed fallback.
      mResultReceived = true;
      var attemptId = AttemptId.ToString();
      string attribute = null;

      string resultFriendlyName;
      switch (unityAdsShowResult)
      {
        default:
          ShowResult = ShowResult.Failed;
          resultFriendlyName = "failed";
          attribute = string.Format("Unknown UnityEngine.Advertisements.ShowResult: {0}", unityAdsShowResult);
          
          Log<AdResult>.Error(attribute);
          break;

        case UnityEngine.Advertisements.ShowResult.Failed:
          ShowResult = ShowResult.Failed;
          resultFriendlyName = "failed";
          attribute = "UnityAds failed.";
          break;

        case UnityEngine.Advertisements.ShowResult.Finished:
          ShowResult = ShowResult.Finished;
          resultFriendlyName = "finished";
          // The attribute is the elapsed seconds since construction, so a result arriving 30
          // seconds after the start gives "30".
          attribute = mUtcNowDelegate().Subtract(mStarted).TotalSeconds.ToString();
          break;

        case UnityEngine.Advertisements.ShowResult.Skipped:
          ShowResult = ShowResult.Skipped;
          resultFriendlyName = "skipped";
          attribute = mUtcNowDelegate().Subtract(mStarted).TotalSeconds.ToString();
          break;
      }

      // Logged with kingdom show_ad, phylum the outcome name, class the elapsed seconds or failure
      // text, family the placement and the attempt id as the attribute. The callback runs only
      // after this.
      mTrackService.WrappedLogCount(kingdom:"show_ad", phylum:resultFriendlyName, clazz:attribute, family:PlacementId, attribute:attemptId);

      mAdResultCallback(this);
    }
  }
}
