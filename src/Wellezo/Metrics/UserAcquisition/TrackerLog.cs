/*
 * Declares an empty internal class whose only member is a parameterless constructor that does
 * nothing.
 */
using UnityEngine;
using Wellezo.Core.ZLogger;

namespace Wellezo.Metrics.UserAcquisition
{
	internal class TrackerLog
	{
		public TrackerLog ()
		{
		}
	}
}
