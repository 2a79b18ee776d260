using Wellezo.Ads.UnityAdsWrapper.Adapters;
using Wellezo.Ads.UnityAdsWrapper.Adapters.Implementations;

namespace Wellezo.Ads.UnityAdsWrapper
{
  internal static class ExtensionMethods
  {
    public enum ParamEnforcer
    {
      UseNamedParameters
    }

    /// <summary>
    /// Every ad event is logged as one "w2e" count of 1, with the given taxonomy and with no
    /// success callback.
    /// </summary>
    internal static void WrappedLogCount(this TrackServiceBase trackServiceBase, ParamEnforcer first = ParamEnforcer.UseNamedParameters, string kingdom = null,
      string phylum = null, string clazz = null, string family = null, string genus = null,
      string attribute = null)
    {
      var taxonomy = new Taxonomy(Taxonomy.ParamEnforcer.UseNamedParameters, kingdom, phylum, clazz, family, genus);
      trackServiceBase.LogCount(counter:"w2e", value:1, taxonomy:taxonomy, attribute:attribute, onSuccess:null);
    }

    /// <summary>
    /// A failed ad call is logged the same way, as one "w2e" count with the taxonomy
    /// "failure" / what was asked for / the outcome / the placement / the note, and the attempt
    /// id as the attribute.
    /// </summary>
    internal static void WrappedLogCount(this TrackServiceBase trackServiceBase, ParamEnforcer first = ParamEnforcer.UseNamedParameters, string failureRequested = null,
      string result = null, string note = null, string placementId = null, string attemptId = null)
    {
      trackServiceBase.WrappedLogCount(kingdom:"failure", phylum:failureRequested, clazz:result, family:placementId, genus:note, attribute:attemptId);
    }
  }
}
