/*
 * Implements IDeviceInfoDetector by reading each value straight from DeviceInfo, with the client
 * id cast to the utility ClientId type.
 */
using System;
using UnityEngine;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    public class UnityDeviceInfoDetector : IDeviceInfoDetector
	{
		/// <summary>
		/// Static, so it is read on the class rather than through the interface instance.
		/// </summary>
		public static bool? OverrideIsTablet { get { return DeviceInfo.OverrideIsTablet; } }

		public Wellezo.Core.Util.ClientId ClientId { get { return (Wellezo.Core.Util.ClientId)DeviceInfo.ClientId; } }

		public string OperatingSystem { get { return DeviceInfo.OperatingSystem; } }

		public string DeviceModel { get { return DeviceInfo.DeviceModel; } }

		public string DeviceUniqueIdentifier { get { return DeviceInfo.DeviceUniqueIdentifier; } }
	}
}
