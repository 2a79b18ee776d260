/*
 * Declares the merchant-level contract with every member optional, so default values are left out
 * on write and come back as 0 or null on read.
 */
using ProtoBuf;

	[ProtoContract]
	public class ProtoMerchantLevel
	{
		[ProtoMember(1, IsRequired = false)]
		public string merchantId {get; set;}

		[ProtoMember(2, IsRequired = false)]
		public int merchantLevel { get; set; }

		[ProtoMember(3, IsRequired = false)]
		public int totalOrdersCompleted {get; set;}

		[ProtoMember(4, IsRequired = false)]
		[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, null)]
		public string rewardItem;

		/// <summary>
		/// A rewardAmount of 0 is not written; reading then leaves 0 on the new object, so the
		/// value round-trips unchanged.
		/// </summary>
		[ProtoMember(5, IsRequired = false)]
		public int rewardAmount;

		[ProtoMember(6, IsRequired = false)]
		[ProtoIdReferenceValidator(typeof(ProtoInventoryItem), false, null)]
		public string powerPinItem;

	}
