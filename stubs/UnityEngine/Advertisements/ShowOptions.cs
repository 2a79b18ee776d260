// Stands in for the Unity Ads service's ShowOptions: how to show an ad and whom to tell the result.
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}
}
