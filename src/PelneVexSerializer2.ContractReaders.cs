/*
 * Reads game data entries from protobuf messages by reflection. ReadProtoData picks an entry's
 * kind from its field number and passes the nested message to a typed reader or to
 * ReadContractLevel. Contract reading walks a class's [ProtoMember] members and recurses through
 * ReadMemberValue, ReadRepeated and ReadSingleValue for arrays, lists, dictionaries, nested
 * contracts and scalars. Each type's member table, and the base and subtype maps built once from
 * the assembly's attributes, are cached in static dictionaries that share one lock. An object is
 * created only when the first field of its own level is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// The readers the other parts of this class call and do not hold: the entry point of each data
/// entry (ReadProtoData), expressions, loot infos, mill recipes, purchase costs and two event
/// kinds. Where no hand-written reader exists for a class, its message is read by the class's own
/// protobuf contract ([ProtoMember] numbers, and [ProtoInclude]/[ProtoDerivedFromData] numbers for
/// subtypes), in the layout protobuf-net writes: a subtype's message is a field of its base's
/// message, written before the base's own fields.
/// </summary>
public partial class PelneVexSerializer2 : TypeModel
{
	/// <summary>
	/// The model only reads; writing game data is not this class's job.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoWriter dest)
	{
		// Any attempt to write through this model throws, whatever the value.
		throw new NotSupportedException("PelneVexSerializer2 reads game data only");
	}

	/// <summary>
	/// One entry of the database: the field number says which kind of entry the nested message
	/// holds. An entry of a kind this reader does not know stays a plain ProtoData.
	/// </summary>
	private static ProtoData ReadProtoData(ProtoReader reader, ProtoData retval = null)
	{
		// Every recognized entry below replaces retval. A message with none of these numbers
		// returns the given object, or a new plain ProtoData.
		if (retval == null) retval = new ProtoData();

		int num;
		// protobuf-net's ReadFieldHeader returns zero at the end of the current message, which
		// ends the loop.
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 105:
					{
						// Each case brackets the nested message with StartSubItem and EndSubItem.
						// The reader then stops at the entry's end and resumes after it, even when
						// fields inside are skipped.
						SubItemToken token = ProtoReader.StartSubItem(reader);
						// The message under each number is the entry type's own level, so
						// ReadContractLevel starts at that type instead of walking up to its root
						// as ReadContract would. The cast holds because the result is that type or
						// one of its subtypes.
						retval = (ProtoSound)ReadContractLevel(reader, typeof(ProtoSound), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 110:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoInventoryItem)ReadContractLevel(reader, typeof(ProtoInventoryItem), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 111:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoLevel)ReadContractLevel(reader, typeof(ProtoLevel), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 113:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoSetting)ReadContractLevel(reader, typeof(ProtoSetting), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 114:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoMarketingPopup)ReadContractLevel(reader, typeof(ProtoMarketingPopup), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 115:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoQuest)ReadContractLevel(reader, typeof(ProtoQuest), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 119:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoMapZone)ReadContractLevel(reader, typeof(ProtoMapZone), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 120:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoUIManagerData)ReadContractLevel(reader, typeof(ProtoUIManagerData), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 122:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoMapObstruction)ReadContractLevel(reader, typeof(ProtoMapObstruction), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 123:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoLanguage)ReadContractLevel(reader, typeof(ProtoLanguage), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 125:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoAchievement)ReadContractLevel(reader, typeof(ProtoAchievement), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 126:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoMapDebris)ReadContractLevel(reader, typeof(ProtoMapDebris), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 127:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoInventoryBundle)ReadContractLevel(reader, typeof(ProtoInventoryBundle), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 128:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoEvent)ReadContractLevel(reader, typeof(ProtoEvent), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 130:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoArtSchedule)ReadContractLevel(reader, typeof(ProtoArtSchedule), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 131:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						// Types with a hand-written reader use it instead of the contract walk;
						// each reader still receives only the nested message body.
						retval = ReadProtoEosExperiment(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 132:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoExperiment)ReadContractLevel(reader, typeof(ProtoExperiment), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 133:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoCrop(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 201:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoLootTable)ReadContractLevel(reader, typeof(ProtoLootTable), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 207:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoLandExpansion(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 211:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoStorageLevel(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 213:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoSeafaringOffer(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 214:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoInAppPurchase(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 216:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoMotd(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 218:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoBuilding(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 219:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoTreasureChest(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 220:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoMerchantStackSizeCalculationTable(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 221:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoSocialDailyBonusReward(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 223:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoFacebookObject(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 224:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoTargetedIAP(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 226:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoWorkshopLevel(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 227:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoTuning(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 228:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoCustomLevelUpDialog(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 229:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoDataOverrideTable(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 230:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoDeckOfCards(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 232:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoOrderboardBonus(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 233:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoCustomMidLevelDialog(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 234:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoMastery(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 235:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoTwitterPackage(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 236:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoLootTableChanges(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 237:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoEventV2(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 243:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoBoostGroup)ReadContractLevel(reader, typeof(ProtoBoostGroup), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 244:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoSeaSector)ReadContractLevel(reader, typeof(ProtoSeaSector), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 245:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoTreasureHunt)ReadContractLevel(reader, typeof(ProtoTreasureHunt), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 247:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoConnect4OfferSet)ReadContractLevel(reader, typeof(ProtoConnect4OfferSet), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 248:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoPrizeBox)ReadContractLevel(reader, typeof(ProtoPrizeBox), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 249:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoGameOfChance)ReadContractLevel(reader, typeof(ProtoGameOfChance), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 250:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = (ProtoWeightedListOfProtoIds)ReadContractLevel(reader, typeof(ProtoWeightedListOfProtoIds), null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 251:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoGameOfChanceGlobalSettings(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 252:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoEventBoardEvent(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 253:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoOrderboard(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 254:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoOrderSchema(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 255:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoHirableForager(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 256:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoDynamicQuestSeries(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 257:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoDynamicQuestTask(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 259:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoBlobUpgrade(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 260:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoGenericMotdData(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 261:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoCommunityLink(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 262:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoAbstractLeaderboard(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 265:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoLeague(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 267:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoFauxLeaderboardMember(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 268:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoCritterHabitat(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 269:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoCritter(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 272:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoThemedContent(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 274:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoBoostTemplate(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 275:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoBoostConfig(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 277:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoSocialBoostManager(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 278:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoGameNews(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 279:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoAvatar(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 280:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoMatchmaking(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				case 1001:
					{
						SubItemToken token = ProtoReader.StartSubItem(reader);
						retval = ReadProtoMarketItem(reader, null);
						ProtoReader.EndSubItem(token, reader);
					}
					break;
				default:
					// A number not listed here is skipped whole, so an entry of an unlisted kind
					// leaves retval as it was.
					reader.SkipField();
					break;
			}
		}
		// When several listed fields appear in one message, the last one read is returned.
		return retval;
	}

	private static ProtoExpression ReadProtoExpression(ProtoReader reader, ProtoExpression retval = null)
	{
		// Reads the type's own message and fills the given object when one is passed. If the
		// message nests a subtype, that subtype's object replaces it.
		return (ProtoExpression)ReadContractLevel(reader, typeof(ProtoExpression), retval);
	}

	private static ProtoFixedLootInfo ReadProtoFixedLootInfo(ProtoReader reader, ProtoFixedLootInfo retval = null)
	{
		// ReadContract expects the message of the topmost contract base, with this type's fields
		// nested inside it.
		return (ProtoFixedLootInfo)ReadContract(reader, typeof(ProtoFixedLootInfo), retval);
	}

	private static ProtoRandomLootInfo ReadProtoRandomLootInfo(ProtoReader reader, ProtoRandomLootInfo retval = null)
	{
		return (ProtoRandomLootInfo)ReadContract(reader, typeof(ProtoRandomLootInfo), retval);
	}

	private static ProtoHeroLootInfo ReadProtoHeroLootInfo(ProtoReader reader, ProtoHeroLootInfo retval = null)
	{
		return (ProtoHeroLootInfo)ReadContract(reader, typeof(ProtoHeroLootInfo), retval);
	}

	private static ProtoMillRecipe ReadProtoMillRecipe(ProtoReader reader, ProtoMillRecipe retval = null)
	{
		return (ProtoMillRecipe)ReadContract(reader, typeof(ProtoMillRecipe), retval);
	}

	private static ProtoGameOfChance.PurchaseCost ReadProtoGameOfChance_PurchaseCost(ProtoReader reader, ProtoGameOfChance.PurchaseCost retval = null)
	{
		return (ProtoGameOfChance.PurchaseCost)ReadContract(reader, typeof(ProtoGameOfChance.PurchaseCost), retval);
	}

	/// <summary>
	/// Called for the event's own message, nested in the ProtoEventV2 message.
	/// </summary>
	private static ProtoConnect4EventV2 ReadProtoConnect4EventV2(ProtoReader reader, ProtoConnect4EventV2 retval = null)
	{
		// This is read at its own level, not from its root, because the caller has already entered
		// the ProtoEventV2 message that encloses it.
		return (ProtoConnect4EventV2)ReadContractLevel(reader, typeof(ProtoConnect4EventV2), retval);
	}

	/// <summary>
	/// Called for the event's own message, nested in the ProtoEventV2 message.
	/// </summary>
	private static ProtoLeaderboardEventV2 ReadProtoLeaderboardEventV2(ProtoReader reader, ProtoLeaderboardEventV2 retval = null)
	{
		return (ProtoLeaderboardEventV2)ReadContractLevel(reader, typeof(ProtoLeaderboardEventV2), retval);
	}

	#region Contract reading
	/// <summary>
	/// Maps each type to its [ProtoMember] numbers and the field or property declared at that
	/// level. This dictionary is also the lock object for the hierarchy maps below.
	/// </summary>
	private static readonly Dictionary<Type, Dictionary<int, MemberInfo>> _contractMembers = new Dictionary<Type, Dictionary<int, MemberInfo>>();
	/// <summary>
	/// Maps a base type to its subtypes by number. It stays null until BuildContractHierarchy runs,
	/// so it also serves as the built flag.
	/// </summary>
	private static Dictionary<Type, Dictionary<int, Type>> _contractSubTypes;
	/// <summary>
	/// Maps a subtype to its direct contract base; ReadContract walks it upward.
	/// </summary>
	private static Dictionary<Type, Type> _contractBases;

	/// <summary>
	/// Reads a value of the type as a whole message: when the type is a subtype, the message is
	/// its topmost contract base's, and the type's own fields are nested in it.
	/// </summary>
	private static object ReadContract(ProtoReader reader, Type type, object retval)
	{
		Type root = type;
		Type parent;
		// For BoostModLTBonusHeroDropRate the walk goes to ProtoBoostModifier, and it goes on
		// while that type has a recorded base, stopping at the topmost one.
		while (ContractBases().TryGetValue(root, out parent))
		{
			root = parent;
		}
		// Reading starts at the root. The nested subtype fields lead down to the type the data
		// names, so a caller's cast fails if the data names a type outside the requested branch.
		return ReadContractLevel(reader, root, retval);
	}

	/// <summary>
	/// Reads the message of one level of a class hierarchy: the fields that level declares, and a
	/// nested subtype message, which replaces retval with the subtype's object (so it comes first
	/// in the message, as protobuf-net writes it). Unknown fields are skipped.
	/// </summary>
	private static object ReadContractLevel(ProtoReader reader, Type level, object retval)
	{
		// Members are per level (declared only), so a base's fields match only while the base's
		// message is being read.
		Dictionary<int, MemberInfo> members = ContractMembers(level);
		Dictionary<int, Type> subTypes;
		ContractSubTypes().TryGetValue(level, out subTypes);

		int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			Type subType;
			MemberInfo member;
			// Subtype numbers are checked first, so a number used both as a subtype tag and as a
			// member tag is read as the subtype.
			if (subTypes != null && subTypes.TryGetValue(num, out subType))
			{
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// The subtype's object replaces retval, so any fields of this level read before it
				// went to a discarded object; the subtype must come first. For example, a
				// ProtoBoostModifier message holding 777 {8:"t"}, followed by its base fields,
				// yields a BoostModLTBonusHeroDropRate with tableId "t", and the base fields are
				// then set on that object.
				retval = ReadContractLevel(reader, subType, null);
				ProtoReader.EndSubItem(token, reader);
			}
			else if (members.TryGetValue(num, out member))
			{
				// The object is created lazily, so a level that nests a subtype never builds an
				// object of its own type first.
				if (retval == null) retval = CreateContractInstance(level);
				// Fields and writable properties are told apart here because only those two kinds
				// are ever in the map.
				Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
				// For repeated members this consumes the whole run of the same field number, and
				// the loop resumes at the next different field.
				object value = ReadMemberValue(reader, memberType);
				if (member is FieldInfo)
				{
					((FieldInfo)member).SetValue(retval, value);
				}
				else
				{
					((PropertyInfo)member).SetValue(retval, value, null);
				}
			}
			else
			{
				// Numbers that are neither a member nor a subtype at this level are skipped along
				// with their data.
				reader.SkipField();
			}
		}
		// An empty message still yields an object: the one passed in, or a new instance of this
		// level.
		if (retval == null) retval = CreateContractInstance(level);
		return retval;
	}

	/// <summary>
	/// A new object of the class: by its parameterless constructor, else by a constructor whose
	/// parameters all have defaults (given those defaults).
	/// </summary>
	private static object CreateContractInstance(Type type)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		// Non-public parameterless constructors count too, because Activator is called with
		// nonPublic set.
		if (type.IsValueType || type.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
		{
			return Activator.CreateInstance(type, true);
		}
		// Otherwise the first constructor found whose parameters are all optional is called with
		// their default values. Reflection does not promise an order, so when several qualify,
		// which one runs is not fixed.
		foreach (ConstructorInfo constructor in type.GetConstructors(flags))
		{
			ParameterInfo[] parameters = constructor.GetParameters();
			if (Array.TrueForAll(parameters, parameter => parameter.IsOptional))
			{
				return constructor.Invoke(Array.ConvertAll(parameters, parameter => parameter.DefaultValue));
			}
		}
		// A class with neither kind of constructor cannot be read.
		throw new MissingMethodException(type.FullName, ".ctor");
	}

	/// <summary>
	/// The value of one field; for arrays, lists and dictionaries, the whole run of the field's
	/// repeats that starts here.
	/// </summary>
	private static object ReadMemberValue(ProtoReader reader, Type type)
	{
		// byte[] is one bytes field rather than a repeated byte, so it falls through to
		// ReadSingleValue.
		if (type.IsArray && type != typeof(byte[]))
		{
			// Values go into a list first because the count is not known in advance, then into an
			// array of exactly that length.
			IList items = ReadRepeated(reader, type.GetElementType());
			Array array = Array.CreateInstance(type.GetElementType(), items.Count);
			items.CopyTo(array, 0);
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			// ReadRepeated already builds a List of the element type, so it is returned as is. A
			// later, separate run of the same field sets a new list in place of the earlier one.
			return ReadRepeated(reader, type.GetGenericArguments()[0]);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
		{
			Type[] args = type.GetGenericArguments();
			IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
			Type pairType = typeof(KeyValuePair<,>).MakeGenericType(args);
			// Each repeat is one key/value pair message, and a repeated key makes Add throw
			// ArgumentException.
			foreach (object pair in ReadRepeated(reader, pairType))
			{
				// Key and Value are read from each boxed pair by reflection, since the pair type
				// is only known at run time.
				dictionary.Add(pairType.GetProperty("Key").GetValue(pair, null), pairType.GetProperty("Value").GetValue(pair, null));
			}
			return dictionary;
		}
		return ReadSingleValue(reader, type);
	}

	private static IList ReadRepeated(ProtoReader reader, Type elementType)
	{
		IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
		// The caller has already read the header for the first value, so the do loop reads that
		// value before looking for more.
		int fieldNumber = reader.FieldNumber;
		do
		{
			// Each element goes through ReadSingleValue, so nested messages and pairs are entered
			// once per element.
			items.Add(ReadSingleValue(reader, elementType));
		}
		while (reader.TryReadFieldHeader(fieldNumber));
		return items;
	}

	private static object ReadSingleValue(ProtoReader reader, Type type)
	{
		// Nullable members are read as their underlying type, and the boxed value is accepted when
		// the member is set.
		Type underlying = Nullable.GetUnderlyingType(type);
		if (underlying != null)
		{
			type = underlying;
		}
		// Each scalar type maps directly to the reader's matching call, which consumes that
		// field's data.
		if (type == typeof(string)) return reader.ReadString();
		if (type == typeof(bool)) return reader.ReadBoolean();
		if (type == typeof(int)) return reader.ReadInt32();
		if (type == typeof(long)) return reader.ReadInt64();
		if (type == typeof(uint)) return reader.ReadUInt32();
		if (type == typeof(ulong)) return reader.ReadUInt64();
		if (type == typeof(float)) return ReadFloat(reader);
		if (type == typeof(double)) return ReadDouble(reader);
		// A byte array is read as one length-prefixed block, starting from no existing buffer.
		if (type == typeof(byte[])) return ProtoReader.AppendBytes(null, reader);
		// Enums are read as an int32 number whatever their underlying type, and Enum.ToObject
		// converts it.
		if (type.IsEnum) return Enum.ToObject(type, reader.ReadInt32());

		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
		{
			Type[] args = type.GetGenericArguments();
			object key = null;
			object value = null;
			// A pair is a nested message with the key in field 1 and the value in field 2; any
			// other number is skipped.
			SubItemToken pairToken = ProtoReader.StartSubItem(reader);
			int num;
			while ((num = reader.ReadFieldHeader()) > 0)
			{
				if (num == 1) key = ReadSingleValue(reader, args[0]);
				else if (num == 2) value = ReadSingleValue(reader, args[1]);
				else reader.SkipField();
			}
			ProtoReader.EndSubItem(pairToken, reader);
			// A value-type value left unset gets its default, so in a Dictionary<string, int> a
			// pair without field 2 gives 0.
			if (value == null && args[1].IsValueType) value = Activator.CreateInstance(args[1]);
			return Activator.CreateInstance(type, key, value);
		}

		// Only a [ProtoContract] declared on the type itself counts, not an inherited one. Such a
		// nested message is read from its root, as a whole value.
		if (Attribute.IsDefined(type, typeof(ProtoContractAttribute), false))
		{
			// Bracketing keeps the reader on track: a nested message with extra unknown fields
			// still ends where its length says.
			SubItemToken token = ProtoReader.StartSubItem(reader);
			object value = ReadContract(reader, type, null);
			ProtoReader.EndSubItem(token, reader);
			return value;
		}

		// A kind of value this reader does not know: skipped, the member keeps its default.
		reader.SkipField();
		return type.IsValueType ? Activator.CreateInstance(type) : null;
	}

	/// <summary>
	/// The [ProtoMember] fields and properties the type itself declares, by number.
	/// </summary>
	private static Dictionary<int, MemberInfo> ContractMembers(Type type)
	{
		// The lock makes concurrent readers build each type's map only once, and the same lock
		// guards the hierarchy build.
		lock (_contractMembers)
		{
			Dictionary<int, MemberInfo> members;
			if (!_contractMembers.TryGetValue(type, out members))
			{
				members = new Dictionary<int, MemberInfo>();
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				foreach (MemberInfo member in type.GetMembers(flags))
				{
					// Only fields and writable properties can receive a value, so read-only
					// properties are left out even when they carry [ProtoMember].
					if (!(member is FieldInfo) && !(member is PropertyInfo && ((PropertyInfo)member).CanWrite))
					{
						continue;
					}
					ProtoMemberAttribute attribute = (ProtoMemberAttribute)Attribute.GetCustomAttribute(member, typeof(ProtoMemberAttribute));
					if (attribute != null)
					{
						// If two members share a number, the one listed later wins.
						members[attribute.Tag] = member;
					}
				}
				// The map is cached for the process, empty maps included, so later lookups for the
				// type skip reflection.
				_contractMembers[type] = members;
			}
			return members;
		}
	}

	private static Dictionary<Type, Dictionary<int, Type>> ContractSubTypes()
	{
		// Both accessors build the maps on first use and return the same cached maps afterwards.
		BuildContractHierarchy();
		return _contractSubTypes;
	}

	private static Dictionary<Type, Type> ContractBases()
	{
		BuildContractHierarchy();
		return _contractBases;
	}

	/// <summary>
	/// Which subtype each number stands for under each base: from [ProtoInclude] on the base and
	/// [ProtoDerivedFromData] on the subtype.
	/// </summary>
	private static void BuildContractHierarchy()
	{
		lock (_contractMembers)
		{
			// The check sits inside the lock, so concurrent first calls build the maps only once.
			if (_contractSubTypes != null)
			{
				return;
			}
			Dictionary<Type, Dictionary<int, Type>> subTypes = new Dictionary<Type, Dictionary<int, Type>>();
			Dictionary<Type, Type> bases = new Dictionary<Type, Type>();
			// Only this class's assembly is scanned, so contract types defined in other assemblies
			// get no subtype links.
			foreach (Type type in typeof(PelneVexSerializer2).Assembly.GetTypes())
			{
				foreach (ProtoIncludeAttribute include in type.GetCustomAttributes(typeof(ProtoIncludeAttribute), false))
				{
					AddSubType(subTypes, bases, type, include.Tag, include.KnownType);
				}
				foreach (ProtoDerivedFromData derived in type.GetCustomAttributes(typeof(ProtoDerivedFromData), false))
				{
					// [ProtoDerivedFromData] sits on the subtype and names its base and number,
					// the reverse of [ProtoInclude]. Both feed the same maps.
					AddSubType(subTypes, bases, derived.baseType, derived.tag, type);
				}
			}
			// Bases are stored before subtypes because a non-null _contractSubTypes marks the maps
			// as built.
			_contractBases = bases;
			_contractSubTypes = subTypes;
		}
	}

	private static void AddSubType(Dictionary<Type, Dictionary<int, Type>> subTypes, Dictionary<Type, Type> bases, Type baseType, int tag, Type subType)
	{
		// Pairs whose subtype is null, or does not derive from the base, are ignored.
		if (subType == null || !baseType.IsAssignableFrom(subType))
		{
			return;
		}
		Dictionary<int, Type> byTag;
		if (!subTypes.TryGetValue(baseType, out byTag))
		{
			byTag = new Dictionary<int, Type>();
			subTypes[baseType] = byTag;
		}
		// When a base and number repeat, or two bases name the same subtype, the last one scanned
		// is kept. BoostModLTBonusHeroDropRate's attribute sets entry 777 under ProtoBoostModifier
		// and records ProtoBoostModifier as its base.
		byTag[tag] = subType;
		bases[subType] = baseType;
	}
	#endregion
}
