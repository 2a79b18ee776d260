using ProtoBuf;
using System.Collections.Generic;

	/// <summary>
	/// Prototype class for clearingpart object of ProtoObstacles.
	/// </summary>
	[ProtoContract]
	public class ProtoObstacleClearingPart
	{
		/// <summary>
		/// The enum is private and unused inside the shown class, so it has no effect on
		/// serialization.
		/// </summary>
		private enum Fields
		{
			COSTITEM = 1,
			COSTAMOUNT,
			LOOTROLLS,
			SHOW_REWARD_IN_UI_ITEM,
			SHOW_REWARDS_TOOLTIP_PREFIX
		}
		/// <summary>
		/// Clearingpart item
		/// </summary>
		[ProtoMember(1, IsRequired = false)]
		public string costItem {get; set;}

		/// <summary>
		/// Clearingpart item amount required
		/// </summary>
		[ProtoMember(2, IsRequired = false)]
		public int costAmount {get; set;}

		/// <summary>
		/// Extra: Instead of using obstacle's loot table to roll for the rewards, use this list to roll weighted loot tables
		/// </summary>
		[ProtoMember(3, IsRequired = false)]
		public KeyValuePair<string, int>[] multiRollLoottables {get; set;}

		/// <summary>
		/// Extra: If there is just one reward to show, show this item (for example task card when finishing off task with ID crop)
		/// </summary>
		[ProtoMember(4, IsRequired = false)]
		public string showRewardInUiItem {get; set;}

		/// <summary>
		/// Extra: Prefix a description to the single reward tooltip (for example "new {0}" for a merchant)
		/// </summary>
		[ProtoMember(5, IsRequired = false)]
		public string showRewardTooltipPrefix {get; set;}
	}
