/*
 * Read-only device facts: client id, operating system, device model and a per-device unique
 * identifier.
 */
using System;

namespace Wellezo.Dravalin.Services.Common
{
    public interface IDeviceInfoDetector
    {
        Wellezo.Core.Util.ClientId ClientId { get; }

        string OperatingSystem { get; }

        string DeviceModel { get; }

        string DeviceUniqueIdentifier { get; }
    }
}
