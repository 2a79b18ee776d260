/*
 * Every MillisecondsBetweenChecks, activates one of two objects to match whether NetStatus reports
 * online.
 */
using System;
using UnityEngine;

public class SVNetStatusSwitcher : MonoBehaviour
{
	public GameObject EnableWhenOnline;
	public GameObject EnableWhenOffline;

	public int	MillisecondsBetweenChecks = 1000;
	private DateTime lastCheck;

	void Update()
	{
		bool expectedValue = true;

		// lastCheck starts at DateTime's default minimum, so the first Update checks at once.
		if (SVDateTime.Now >= lastCheck)
		{
			lastCheck = SVDateTime.Now.AddMilliseconds(MillisecondsBetweenChecks);

			if(EnableWhenOnline != null)
			{
				EnableWhenOnline.SetActive(NetStatus.IsOnline() == expectedValue);
			}
			if(EnableWhenOffline != null)
			{
				EnableWhenOffline.SetActive(!NetStatus.IsOnline());
			}
		}
	}

}
