/*
 * Gives each ad show attempt a random GUID string, fixed for the object's life.
 */
using System;

namespace Wellezo.Ads.UnityAdsWrapper
{
  public class AttemptId
  {
    private readonly string mId;

    public AttemptId()
    {
      mId = Guid.NewGuid().ToString();
    }

    public override string ToString()
    {
      return mId;
    }
  }
}
