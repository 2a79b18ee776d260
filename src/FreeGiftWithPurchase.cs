/*
 * Reads the free-gift reward setting as a comma-separated item and amount. It counts purchases in
 * a flag named by the item and stores the day count since the epoch at purchase time, so later
 * reads can report the whole days elapsed since then.
 */
using System;
using UnityEngine;

public class FreeGiftWithPurchase {

	public const string FGWP_DAYS_COOLDOWN_SETTING = "FGWPDaysCooldown";
	public const string FGWP_REWARD_SETTING = "FGWPItem";
	public const string FGWP_TOTAL_DAYS_FLAG = "FGWP_TD";

	public static string GetFreeGiftItem() {
		String items = (string)PelneVexDatabase.GetSetting(FGWP_REWARD_SETTING);
		// For a setting "Seeds,5" the item is "Seeds" and the amount is 5; without a comma the
		// amount is 0.
		String[] vars = items.Split(",".ToCharArray());
		return vars[0];
	}

	public static int GetFreeGiftAmount() {
		String items = (string)PelneVexDatabase.GetSetting(FGWP_REWARD_SETTING);
		String[] vars = items.Split(",".ToCharArray());
		return vars.Length > 1 ? int.Parse(vars[1]) : 0;
	}

	public static int GetTotalDaysSincePurchase() {
		DateTime now = SVDateTime.Now;
		DateTime epoc = SVTime.Epoch;
		
		TimeSpan epocNow = now - epoc;
		int offSet = InventoryHelper.GetFlag(FGWP_TOTAL_DAYS_FLAG);
		// Example: a stored flag of 100 and 103.7 days now gives 3, because the cast truncates.
		return (int)epocNow.TotalDays - offSet;
	}

	public static void SetPurchaseFlag() {
		string item = GetFreeGiftItem();
		int newDaysFlag = InventoryHelper.GetFlag(item) + 1;
		InventoryHelper.SetFlag(item, newDaysFlag);

		// Add Total Days
		SetTotalDaysFlag(new TimeSpan(0,0,0));
	}

	public static void SetTotalDaysFlag(TimeSpan offSet) {
		DateTime now = SVDateTime.Now;
		DateTime epoc = SVTime.Epoch;
		
		TimeSpan epocNow = now - epoc;

		if(offSet.TotalDays > 0)
			epocNow -= offSet;

		InventoryHelper.SetFlag(FGWP_TOTAL_DAYS_FLAG, (int)epocNow.TotalDays);
	}
}
