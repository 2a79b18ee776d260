/*
 * Defines the tracking interface that the ads wrapper logs through, and the five-level Taxonomy
 * that labels each count. A Taxonomy cannot be changed after construction and compares by value.
 */
using System;

namespace Wellezo.Ads.UnityAdsWrapper.Adapters
{
  public abstract class TrackServiceBase
  {
    public abstract void LogCount(string counter, int value, Taxonomy taxonomy, string attribute, Action onSuccess);

    /// <summary>
    /// A count of a subsystem's events, with details as the attribute and no success callback.
    /// </summary>
    public void LogCount(string subsystem, int count, Taxonomy taxonomy, string details)
    {
      LogCount(subsystem, count, taxonomy, details, null);
    }
  }

  public class Taxonomy
  {
    public enum ParamEnforcer
    {
      UseNamedParameters
    }

    /// <summary>
    /// Because the first parameter is ParamEnforcer, a string can't be passed first, so callers
    /// name the taxonomy arguments, as in kingdom: and clazz:.
    /// </summary>
    public Taxonomy(ParamEnforcer first = ParamEnforcer.UseNamedParameters, string kingdom = null, string phylum = null, string clazz = null,
      string family = null, string genus = null)
    {
      Kingdom = kingdom;
      Phylum = phylum;
      Class = clazz;
      Family = family;
      Genus = genus;
    }

    public string Kingdom { get; private set; }
    public string Phylum { get; private set; }
    public string Class { get; private set; }
    public string Family { get; private set; }
    public string Genus { get; private set; }

    public override bool Equals(object obj)
    {
      var that = obj as Taxonomy;

      if (that == null)
      {
        return false;
      }

      var result = true;
      // Each field is compared ordinally, and two nulls count as equal.
      result &= string.Equals(Kingdom, that.Kingdom);
      result &= string.Equals(Phylum, that.Phylum);
      result &= string.Equals(Class, that.Class);
      result &= string.Equals(Family, that.Family);
      result &= string.Equals(Genus, that.Genus);

      return result;
    }

    public override int GetHashCode()
    {
      // Null hashes like an empty string, and XOR ignores field order, so Kingdom "a" with Phylum
      // "b" hashes the same as Kingdom "b" with Phylum "a", though the two are not equal.
      var result = (Kingdom ?? string.Empty).GetHashCode();
      result ^= (Phylum ?? string.Empty).GetHashCode();
      result ^= (Class ?? string.Empty).GetHashCode();
      result ^= (Family ?? string.Empty).GetHashCode();
      result ^= (Genus ?? string.Empty).GetHashCode();

      return result;
    }

    public override string ToString()
    {
      var result = string.Format("[Taxonomy: Kingdom={0}, Phylum={1}, Class={2}, Family={3}, Genus={4}]",
        Kingdom ?? "(null)", Phylum ?? "(null)", Class ?? "(null)", Family ?? "(null)", Genus ?? "(null)");

      return result;
    }
  }
}
