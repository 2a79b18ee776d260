/*
 * Dialog set up with an icon, a 3D visual, string-int reward pairs and an optional close callback.
 */
using System;
using System.Collections.Generic;

public interface IRewardsDialog
{
	void SetRewards(string mainIcon, string visual3D, List<KeyValuePair<string, int>> rewards, Action closeCallback = null);
}
