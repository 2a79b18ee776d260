/*
 * Reads Unity's screen width, height and DPI. If a read throws, it logs an error and returns zero,
 * so callers of these properties get 0 instead of an exception.
 */
using Wellezo.Core;
using UnityEngine;

namespace Wellezo.Core.UnityUtil
{
	public static class ScreenInfo
	{
		public static int Width 
		{
			get 
			{
				try 
				{
					return Screen.width;
				}
				catch
				{
					ZLogger.Log<DeviceInfoLog>.Error("ScreenInfo.Width threw an exception.");
					return 0;
				}
			}
		}

		public static int Height 
		{
			get 
			{
				try 
				{
					return Screen.height;
				}
				catch
				{
					ZLogger.Log<DeviceInfoLog>.Error("ScreenInfo.Height threw an exception.");
					return 0;
				}
			}
		}

		public static float Dpi 
		{
			get 
			{
				try 
				{
					return Screen.dpi;
				}
				catch
				{
					ZLogger.Log<DeviceInfoLog>.Error("ScreenInfo.Dpi threw an exception.");
					return 0.0f;
				}
			}
		}
	}
}
