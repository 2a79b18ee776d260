/*
 * Describes a level-linked dialog as protobuf-net data: its CustomLevelUpDialogType, camera
 * target, zoom and pan expression, button text key, arrays of feature icons, texts and enabled
 * expressions, and a loot table id for awarded items.
 */
using ProtoBuf;

[ProtoContract()]
[ProtoDerivedFromData(228, typeof(ProtoData))]
public class ProtoCustomLevelUpDialog : ProtoData
{
	[ProtoMember(2, IsRequired = false)]
	public int level { get; set; }
	
	[ProtoMember(3, IsRequired = false)]
	public CustomLevelUpDialogType type { get; set; }
	
	[ProtoMember(4, IsRequired = false)]
	public string cameraTarget { get; set; }
	
	[ProtoMember(5, IsRequired = false)]
	[StringReferenceValidator("Dialogs")]
	public string buttonLocText { get; set; }
	
	[ProtoMember(6, IsRequired = false)]
	public string[] featureIcons { get; set; }
	
	[ProtoMember(7, IsRequired = false)]
	public string[] featureLocTexts { get; set; }
	
	[ProtoMember(8, IsRequired = false)]
	public bool autoTapAfterPan { get; set; }
	
	[ProtoMember(9, IsRequired = false)]
	public int cameraZoom { get; set; }

	[ProtoMember(10, IsRequired = false)]
	public ProtoExpression cameraPanEnabledExpression { get; set; }

	[ProtoMember(11, IsRequired = false)]
	public ProtoExpression[] featureEnabledExpressions { get; set; }
	
	[ProtoMember(12, IsRequired = false)]
	public string awardItemsLootTable { get; set; }

	/// <summary>
	/// protobuf-net runs this constructor before reading, so any of the three arrays absent from
	/// the data stays empty instead of null and can be looped over without a null check.
	/// </summary>
	public ProtoCustomLevelUpDialog()
	{
		this.featureIcons = new string[0];
		this.featureLocTexts = new string[0];
		this.featureEnabledExpressions = new ProtoExpression[0];
	}
}
