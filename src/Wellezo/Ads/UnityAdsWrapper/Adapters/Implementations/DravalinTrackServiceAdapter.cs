using System;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Dravalin.Services.Track;

namespace Wellezo.Ads.UnityAdsWrapper.Adapters.Implementations
{
  /// <summary>
  /// Bridges the ads tracking abstraction onto the batched track service, so the ads code does not
  /// depend on it directly.
  /// </summary>
  public class DravalinTrackServiceAdapter : TrackServiceBase
  {
    private readonly BatchedTrackServiceBase mDravalinTrackService;

    /// <summary>
    /// Create an object that take a DRAVALIN TrackService reference and 
    /// allows it to be passed into UnityAdsService. 
    /// This is so can pass in DravalinTrackServiceAdapter without referencing DRAVALIN stuff and 
    /// pass whatever works on the Unity side, such as a unit testing mock.</summary>
    /// <param name="dravalinBatchedTrackService">Dravalin track service.</param>
    public DravalinTrackServiceAdapter(BatchedTrackServiceBase dravalinBatchedTrackService)
    {
      mDravalinTrackService = dravalinBatchedTrackService;
    }

    /// <summary>
    /// A null taxonomy passes through as null, and the five fields are copied in order.
    /// </summary>
    private static Wellezo.Dravalin.Services.Track.Taxonomy ConvertToDravalin(Taxonomy taxonomy)
    {
      if (taxonomy == null)
      {
        return null;
      }

      var dravalinTaxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy(taxonomy.Kingdom, taxonomy.Phylum, taxonomy.Class,
        taxonomy.Family, taxonomy.Genus);

      return dravalinTaxonomy;
    }

    /// <summary>
    /// onSuccess runs only when the task completes and reports success. Faults, cancellation and
    /// failed results are all dropped silently.
    /// </summary>
    public override void LogCount(string counter, int value, Taxonomy taxonomy, string attribute, Action onSuccess)
    {
      var callback = Callback.GetAction("LogCount", counter, onSuccess);
      mDravalinTrackService.LogCount(counter, value, ConvertToDravalin(taxonomy), attribute).Callback(callback);
    }

    /// <summary>
    /// Holds the action name and parameter alongside the success action, while only that action is
    /// ever acted on.
    /// </summary>
    private class Callback
    {
      private readonly string mActionName;
      private readonly string mParameter;
      private readonly Action mOnSuccess;

      private Callback(string actionName, string parameter, Action onSuccess)
      {
        mActionName = actionName;
        mParameter = parameter;
        mOnSuccess = onSuccess;
      }

      public static Action<Task<Wellezo.Core.Util.Result>> GetAction(string actionName, string parameter, Action onSuccess)
      {
        var callback = new Callback(actionName, parameter, onSuccess);
        return callback.OnCallback;
      }

      public void OnCallback(Task<Wellezo.Core.Util.Result> task)
      {
        if (task.IsFaulted || task.IsCanceled)
        {
          return;
        }

        if (task.Result.IsSuccessful && mOnSuccess != null)
        {
          mOnSuccess();
        }
      }
    }
  }
}
