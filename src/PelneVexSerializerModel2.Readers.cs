/*
 * Decodes protobuf wire data into the game's configuration objects as part of a TypeModel-derived
 * serializer. Repeated nested messages are gathered into lists by looping over consecutive headers
 * that share one field number. Each element sits inside a StartSubItem/EndSubItem pair around a
 * per-type reader. Map fields arrive as repeated entry messages: each dictionary reader opens an
 * entry and hands it to a key-value reader, which decodes field 1 as a string key and field 2 as
 * the value, skipping any other field. Enum fields are read as a 32-bit integer and cast straight
 * to the enum type.
 */
using System;
using System.Collections.Generic;
using ProtoBuf.Meta;
using ProtoBuf;


public partial class PelneVexSerializer2:TypeModel
{
	/// <summary>
	/// Must be entered just after the caller has read the header for the first element. The
	/// do-while reads one element before testing any header, and reader.FieldNumber supplies the
	/// number to repeat on. TryReadFieldHeader consumes the next header only when it carries that
	/// same number. For headers 3, 3, 3, 5 on field 3, three items are read and the header for 5 is
	/// left for the caller.
	/// </summary>
	private static List<ProtoGameOfChanceGlobalSettings.Range> ReadList_ProtoGameOfChanceGlobalSettings_Range_(ProtoReader reader)
	{
		// Starts at capacity zero and grows as elements arrive; because the do-while runs its body
		// before any test, a normal return holds at least one element.
		List<ProtoGameOfChanceGlobalSettings.Range> list = new List<ProtoGameOfChanceGlobalSettings.Range>(0);
		int field = reader.FieldNumber;
		do
		{
			// The token ties this element's length-delimited frame to the EndSubItem below;
			// reading the element outside this pair would leave the reader misplaced for the next
			// header.
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoGameOfChanceGlobalSettings.Range newItem = ReadProtoGameOfChanceGlobalSettings_Range(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(newItem);
		}
		while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Each repetition of the current field number is one map entry, and entries are added in wire
	/// order.
	/// </summary>
	private static Dictionary<string, ProtoGameOfChanceGlobalSettings.SpecialItem> ReadDictionary_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(ProtoReader reader)
	{
		Dictionary<string, ProtoGameOfChanceGlobalSettings.SpecialItem> dic = new Dictionary<string, ProtoGameOfChanceGlobalSettings.SpecialItem>();
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem> kvp = ReadKeyValuePair_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(reader);
			ProtoReader.EndSubItem(token, reader);
			// Dictionary.Add throws on a key already present, so a duplicate key in the data
			// aborts the read. An entry without field 1 leaves the key null, which Add also
			// rejects.
			dic.Add(kvp.Key, kvp.Value);
		}
		while(reader.TryReadFieldHeader(field));
		return dic;
	}
	/// <summary>
	/// Same repeat-while-same-field loop as the Range list reader, producing credit packages.
	/// </summary>
	private static List<ProtoGameOfChanceGlobalSettings.CreditPackage> ReadList_ProtoGameOfChanceGlobalSettings_CreditPackage_(ProtoReader reader)
	{
		List<ProtoGameOfChanceGlobalSettings.CreditPackage> list = new List<ProtoGameOfChanceGlobalSettings.CreditPackage>(0);
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoGameOfChanceGlobalSettings.CreditPackage newItem = ReadProtoGameOfChanceGlobalSettings_CreditPackage(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(newItem);
		}
		while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Same loop again, here for upgrade entries nested in ProtoBlobEntityTransformsUpgrade.
	/// </summary>
	private static List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry> ReadList_ProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry_(ProtoReader reader)
	{
		List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry> list = new List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry>(0);
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry newItem = ReadProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(newItem);
		}
		while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Builds the feed map through ReadKeyValuePair_System_String_ProtoCritterHabitatFeed_, with
	/// the same duplicate-key behaviour as the SpecialItem map.
	/// </summary>
	private static Dictionary<string, ProtoCritterHabitatFeed> ReadDictionary_System_String_ProtoCritterHabitatFeed_(ProtoReader reader)
	{
		Dictionary<string, ProtoCritterHabitatFeed> dic = new Dictionary<string, ProtoCritterHabitatFeed>();
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoCritterHabitatFeed> kvp = ReadKeyValuePair_System_String_ProtoCritterHabitatFeed_(reader);
			ProtoReader.EndSubItem(token, reader);
			dic.Add(kvp.Key, kvp.Value);
		}
		while(reader.TryReadFieldHeader(field));
		return dic;
	}
	/// <summary>
	/// Expression map, read entry by entry like the other dictionary readers here.
	/// </summary>
	private static Dictionary<string, ProtoExpression> ReadDictionary_System_String_ProtoExpression_(ProtoReader reader)
	{
		Dictionary<string, ProtoExpression> dic = new Dictionary<string, ProtoExpression>();
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			KeyValuePair<string, ProtoExpression> kvp = ReadKeyValuePair_System_String_ProtoExpression_(reader);
			ProtoReader.EndSubItem(token, reader);
			dic.Add(kvp.Key, kvp.Value);
		}
		while(reader.TryReadFieldHeader(field));
		return dic;
	}
	/// <summary>
	/// Phase list; element order follows the order of the repeated fields on the wire.
	/// </summary>
	private static List<ProtoThemedContentPhase> ReadList_ProtoThemedContentPhase_(ProtoReader reader)
	{
		List<ProtoThemedContentPhase> list = new List<ProtoThemedContentPhase>(0);
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoThemedContentPhase newItem = ReadProtoThemedContentPhase(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(newItem);
		}
		while(reader.TryReadFieldHeader(field));
		return list;
	}
	private static List<ProtoThemedContentSocialGiftLoots> ReadList_ProtoThemedContentSocialGiftLoots_(ProtoReader reader)
	{
		List<ProtoThemedContentSocialGiftLoots> list = new List<ProtoThemedContentSocialGiftLoots>(0);
		int field = reader.FieldNumber;
		do
		{
			SubItemToken token = ProtoReader.StartSubItem(reader);
			ProtoThemedContentSocialGiftLoots newItem = ReadProtoThemedContentSocialGiftLoots(reader, null);
			ProtoReader.EndSubItem(token, reader);
			list.Add(newItem);
		}
		while(reader.TryReadFieldHeader(field));
		return list;
	}
	/// <summary>
	/// Reads one map entry until ReadFieldHeader returns zero, which marks the end of the entry's
	/// sub-item. Key and value start null and stay null if their field is absent. If a field
	/// appears twice, the later value overwrites the earlier.
	/// </summary>
	private static KeyValuePair<string, ProtoData> ReadKeyValuePair_System_String_ProtoData_(ProtoReader reader)
	{
		string k = null;
		ProtoData v = null;
		int num;
		while((num = reader.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
				{
					k = reader.ReadString();
					break;
				}
				case 2:
				{
					// The value is itself a nested message, so it gets its own token inside the
					// entry frame that the caller opened.
					SubItemToken token = ProtoReader.StartSubItem(reader);
					v = ReadProtoData(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				default:
				{
					// Unknown field numbers are skipped, so entries carrying extra fields still
					// decode.
					reader.SkipField();
					break;
				}
			}
		}
		return new KeyValuePair<string, ProtoData>(k, v);
	}
	private static KeyValuePair<string, byte[]> ReadKeyValuePair_System_String_System_Byte___(ProtoReader reader)
	{
		string k = null;
		byte[] v = null;
		int num;
		while((num = reader.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
				{
					k = reader.ReadString();
					break;
				}
				case 2:
				{
					// AppendBytes with a null buffer yields a fresh array holding the
					// length-delimited bytes. Because null is passed each time, a repeated field 2
					// replaces the earlier bytes instead of extending them.
					v = ProtoReader.AppendBytes(null, reader);
					break;
				}
				default:
				{
					reader.SkipField();
					break;
				}
			}
		}
		return new KeyValuePair<string, byte[]>(k, v);
	}
	/// <summary>
	/// Same entry layout as the ProtoData reader: string key in field 1, nested SpecialItem message
	/// in field 2.
	/// </summary>
	private static KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem> ReadKeyValuePair_System_String_ProtoGameOfChanceGlobalSettings_SpecialItem_(ProtoReader reader)
	{
		string k = null;
		ProtoGameOfChanceGlobalSettings.SpecialItem v = null;
		int num;
		while((num = reader.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
				{
					k = reader.ReadString();
					break;
				}
				case 2:
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					v = ReadProtoGameOfChanceGlobalSettings_SpecialItem(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				default:
				{
					reader.SkipField();
					break;
				}
			}
		}
		return new KeyValuePair<string, ProtoGameOfChanceGlobalSettings.SpecialItem>(k, v);
	}
	/// <summary>
	/// A missing field 2 leaves the feed null; the dictionary reader stores that null as the value.
	/// </summary>
	private static KeyValuePair<string, ProtoCritterHabitatFeed> ReadKeyValuePair_System_String_ProtoCritterHabitatFeed_(ProtoReader reader)
	{
		string k = null;
		ProtoCritterHabitatFeed v = null;
		int num;
		while((num = reader.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
				{
					k = reader.ReadString();
					break;
				}
				case 2:
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					v = ReadProtoCritterHabitatFeed(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				default:
				{
					reader.SkipField();
					break;
				}
			}
		}
		return new KeyValuePair<string, ProtoCritterHabitatFeed>(k, v);
	}
	private static KeyValuePair<string, ProtoExpression> ReadKeyValuePair_System_String_ProtoExpression_(ProtoReader reader)
	{
		string k = null;
		ProtoExpression v = null;
		int num;
		while((num = reader.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
				{
					k = reader.ReadString();
					break;
				}
				case 2:
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					v = ReadProtoExpression(reader, null);
					ProtoReader.EndSubItem(token, reader);
					break;
				}
				default:
				{
					reader.SkipField();
					break;
				}
			}
		}
		return new KeyValuePair<string, ProtoExpression>(k, v);
	}
	/// <summary>
	/// The wire integer is cast to the enum with no check against defined members, so a number
	/// outside the enum comes through as an unnamed value rather than an error.
	/// </summary>
	private static ProtoSoundGroup ReadProtoSoundGroup(ProtoReader reader)
	{
		return (ProtoSoundGroup)reader.ReadInt32();
	}
	private static QuestTaskType ReadQuestTaskType(ProtoReader reader)
	{
		return (QuestTaskType)reader.ReadInt32();
	}
	private static ArtScheduleUpdateEventTypes ReadArtScheduleUpdateEventTypes(ProtoReader reader)
	{
		return (ArtScheduleUpdateEventTypes)reader.ReadInt32();
	}
	private static HeroType ReadHeroType(ProtoReader reader)
	{
		return (HeroType)reader.ReadInt32();
	}
	private static OrderItemSourceType ReadOrderItemSourceType(ProtoReader reader)
	{
		return (OrderItemSourceType)reader.ReadInt32();
	}
	private static RewardCalculatorType ReadRewardCalculatorType(ProtoReader reader)
	{
		return (RewardCalculatorType)reader.ReadInt32();
	}
	private static RuinType ReadRuinType(ProtoReader reader)
	{
		return (RuinType)reader.ReadInt32();
	}
	private static FarmStorageType ReadFarmStorageType(ProtoReader reader)
	{
		return (FarmStorageType)reader.ReadInt32();
	}
	private static IAPCardType ReadIAPCardType(ProtoReader reader)
	{
		return (IAPCardType)reader.ReadInt32();
	}
	private static MotdCardType ReadMotdCardType(ProtoReader reader)
	{
		return (MotdCardType)reader.ReadInt32();
	}
	private static SocialDailyBonusRewardType ReadSocialDailyBonusRewardType(ProtoReader reader)
	{
		return (SocialDailyBonusRewardType)reader.ReadInt32();
	}
	private static TargetedIAPType ReadTargetedIAPType(ProtoReader reader)
	{
		return (TargetedIAPType)reader.ReadInt32();
	}
	private static PlayerPurchaseCategory ReadPlayerPurchaseCategory(ProtoReader reader)
	{
		return (PlayerPurchaseCategory)reader.ReadInt32();
	}
	private static PlayerPurchaseTier ReadPlayerPurchaseTier(ProtoReader reader)
	{
		return (PlayerPurchaseTier)reader.ReadInt32();
	}
	private static CustomLevelUpDialogType ReadCustomLevelUpDialogType(ProtoReader reader)
	{
		return (CustomLevelUpDialogType)reader.ReadInt32();
	}
	private static BoostModifierType ReadBoostModifierType(ProtoReader reader)
	{
		return (BoostModifierType)reader.ReadInt32();
	}
	private static ProtoEventV2State ReadProtoEventV2State(ProtoReader reader)
	{
		return (ProtoEventV2State)reader.ReadInt32();
	}
	private static Connect4OfferState ReadConnect4OfferState(ProtoReader reader)
	{
		return (Connect4OfferState)reader.ReadInt32();
	}
	private static EventBoardType ReadEventBoardType(ProtoReader reader)
	{
		return (EventBoardType)reader.ReadInt32();
	}
	/// <summary>
	/// Enums nested in other types are read the same way; only the cast target differs.
	/// </summary>
	private static GenericLockedPanel.IconType ReadGenericLockedPanel_IconType(ProtoReader reader)
	{
		return (GenericLockedPanel.IconType)reader.ReadInt32();
	}
	private static QuestFictionFilterType ReadQuestFictionFilterType(ProtoReader reader)
	{
		return (QuestFictionFilterType)reader.ReadInt32();
	}
	private static ParamChoiceTarget ReadParamChoiceTarget(ProtoReader reader)
	{
		return (ParamChoiceTarget)reader.ReadInt32();
	}
	private static ParamChoiceType ReadParamChoiceType(ProtoReader reader)
	{
		return (ParamChoiceType)reader.ReadInt32();
	}
	private static ParamLocClass ReadParamLocClass(ProtoReader reader)
	{
		return (ParamLocClass)reader.ReadInt32();
	}
	private static LeagueCategory ReadLeagueCategory(ProtoReader reader)
	{
		return (LeagueCategory)reader.ReadInt32();
	}
	private static ProtoCritterHabitat.UI_BACKGROUND ReadProtoCritterHabitat_UI_BACKGROUND(ProtoReader reader)
	{
		return (ProtoCritterHabitat.UI_BACKGROUND)reader.ReadInt32();
	}
	private static ProtoCritter.RARITY ReadProtoCritter_RARITY(ProtoReader reader)
	{
		return (ProtoCritter.RARITY)reader.ReadInt32();
	}
	private static ProtoBoostConfig.Group ReadProtoBoostConfig_Group(ProtoReader reader)
	{
		return (ProtoBoostConfig.Group)reader.ReadInt32();
	}
	private static ProtoBoostConfig.Rarity ReadProtoBoostConfig_Rarity(ProtoReader reader)
	{
		return (ProtoBoostConfig.Rarity)reader.ReadInt32();
	}
	private static ProtoBoostConfig.VFX_TYPE ReadProtoBoostConfig_VFX_TYPE(ProtoReader reader)
	{
		return (ProtoBoostConfig.VFX_TYPE)reader.ReadInt32();
	}
	private static ProtoGameNews.NEWSTYPE ReadProtoGameNews_NEWSTYPE(ProtoReader reader)
	{
		return (ProtoGameNews.NEWSTYPE)reader.ReadInt32();
	}
	private static BoostModDoobers.OPERATION ReadBoostModDoobers_OPERATION(ProtoReader reader)
	{
		return (BoostModDoobers.OPERATION)reader.ReadInt32();
	}
	private static BoostCategory ReadBoostCategory(ProtoReader reader)
	{
		return (BoostCategory)reader.ReadInt32();
	}
	/// <summary>
	/// Like every reader above, this advances past exactly one value, so the caller must already
	/// have read the header for this integer field.
	/// </summary>
	private static SVObstructionManager.TerrainType ReadSVObstructionManager_TerrainType(ProtoReader reader)
	{
		return (SVObstructionManager.TerrainType)reader.ReadInt32();
	}
}
