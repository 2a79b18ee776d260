/*
 * A seafaring offer registered as ProtoData subtype 213 with four optional tags. expiration has no
 * tag, so it is not part of the protobuf contract and starts at 0.
 */
using ProtoBuf;


	[ProtoContract]
	[ProtoDerivedFromData(213, typeof(ProtoData))]
	public class ProtoSeafaringOffer : ProtoData {
		[ProtoMember(2, IsRequired = false)]
		public ProtoExpression visibleExpression { get; set; }

		[ProtoMember(3, IsRequired = false)]
		public bool rentable { get; set; }

		[ProtoMember(4, IsRequired = false)]
		public bool forSale { get; set; }

		[ProtoMember(5, IsRequired = false)]
		public int unlockPrice;

		public long expiration;

		public ProtoSeafaringOffer() {
			expiration = 0;
		}
	}
