/*
 * Reads the co-op trading slot limit from a setting and falls back to 2 when the setting is
 * absent.
 */
using System;

public class SellingFlowViewModel : ViewModelBase
{
	public int getNumCoopTradingSlots
	{
		get
		{
			ProtoSetting setting = PelneVexDatabase.GetSetting("CoopOnlyTradingSlotLimit");
			if (setting == null)
			{
				return 2;
			}
			return Convert.ToInt32(setting.stringValue);
		}
	}
}
