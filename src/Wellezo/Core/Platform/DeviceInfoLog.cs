
/*
 * Declares an internal class whose only member is an empty, parameterless constructor.
 */
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Net.WWWImplementation;

namespace Wellezo.Core.Platform
{
	internal class DeviceInfoLog
	{
	    public DeviceInfoLog()
		{
		}
	}
}
