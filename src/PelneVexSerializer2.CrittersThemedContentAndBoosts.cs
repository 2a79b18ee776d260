/*
 * Reads protobuf messages from a ProtoReader into critter, habitat, themed content, boost, social
 * boost offer, news, avatar, matchmaking and league tier and reward objects, as private static
 * methods of the serializer partial class. Each method loops on ReadFieldHeader until it returns 0
 * at the end of the current message, switches on the field number, and stores strings and numbers
 * directly. Each method hands any number it does not list to SkipField. Nested messages are
 * bracketed by StartSubItem and EndSubItem on the one reader the methods share, and the reader's
 * position is the only state passed between them. Repeated fields are gathered into a list with
 * TryReadFieldHeader and stored as an array. Many readers also accept one field that holds a
 * nested message, which is read back into the same instance through the optional retval parameter,
 * so its values merge with or overwrite those already read.
 */
using ProtoBuf.Meta;

public partial class PelneVexSerializer2 : TypeModel
{
	/// <summary>
	/// Fills a league tier from the current message; field 1 and any other unlisted number is
	/// skipped. When retval is supplied, fields present in the input overwrite its values and
	/// fields absent from the input keep what it already held.
	/// </summary>
	private static ProtoRealLeagueTier ReadProtoRealLeagueTier(global::ProtoBuf.ProtoReader reader, ProtoRealLeagueTier retval = null)
	{
        // Creating an instance only when none is passed lets the same method serve both a fresh
        // read and a merge into an existing object.
        if (retval == null) { retval = new ProtoRealLeagueTier(); }
        int num;
		// ReadFieldHeader yields 0 once the current message or sub-item is used up, which ends the
		// loop; inside a sub-item that is the sub-item's boundary, not the end of the whole
		// stream.
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.tierPrefix = reader.ReadString();
                    break;
                case 3:
                    retval.tierId = reader.ReadString();
                    break;
                case 4:
                    {
                        // The requirements expression is a nested message: StartSubItem limits the
                        // reader to it, and the returned token must go back to EndSubItem after
                        // ReadProtoExpression so the reader resumes at this outer level. Dropping
                        // or reordering either call would leave the remaining fields read against
                        // the wrong boundary.
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.requirements = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				// Unlisted numbers are skipped rather than rejected, so extra fields in the input
				// do not stop the read.
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Reads fields 2, 3 and 5; field 4 has no case and is skipped like any other unlisted number.
    /// If a field appears twice, the later value is the one kept, because each case simply assigns.
    /// </summary>
    private static ProtoRealLeagueReward ReadProtoRealLeagueReward(global::ProtoBuf.ProtoReader reader, ProtoRealLeagueReward retval = null)
	{
        if (retval == null) { retval = new ProtoRealLeagueReward(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.id = reader.ReadString();
                    break;
                case 3:
                    retval.rank = reader.ReadInt32();
                    break;
                case 5:
                    retval.lootTableId = reader.ReadString();
                    break;
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
	}

	/// <summary>
	/// Only field 1 is recognised, so a two-way if takes the place of a switch and every other
	/// number is skipped.
	/// </summary>
	private static ProtoBlobExpansionsUpgrade ReadProtoBlobExpansionsUpgrade(global::ProtoBuf.ProtoReader reader, ProtoBlobExpansionsUpgrade retval = null)
	{
        if (retval == null) { retval = new ProtoBlobExpansionsUpgrade(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				reader.SkipField();
			}
			else
			{
				// The dictionary helper is called with field 1's header already consumed and no
				// sub-item opened here. If field 1 appears more than once, each occurrence
				// reassigns mappings with that call's result.
				retval.mappings = ReadDictionary_System_String_System_String_(reader);
			}
		}
		return retval;
	}

	/// <summary>
	/// Same single-field layout as the expansions reader: field 1 goes to the string-to-string
	/// dictionary helper and everything else is skipped.
	/// </summary>
	private static ProtoBlobEntitiesUpgrade ReadProtoBlobEntitiesUpgrade(global::ProtoBuf.ProtoReader reader, ProtoBlobEntitiesUpgrade retval = null)
	{
        if (retval == null) { retval = new ProtoBlobEntitiesUpgrade(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				reader.SkipField();
			}
			else
			{
				retval.mappings = ReadDictionary_System_String_System_String_(reader);
			}
		}
		return retval;
	}

	/// <summary>
	/// Field 1 holds the transform entries and is read through a list helper rather than the inline
	/// do/while loop used for other repeated fields in this file.
	/// </summary>
	private static ProtoBlobEntityTransformsUpgrade ReadProtoBlobEntityTransformsUpgrade(global::ProtoBuf.ProtoReader reader, ProtoBlobEntityTransformsUpgrade retval = null)
	{
        if (retval == null) { retval = new ProtoBlobEntityTransformsUpgrade(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				reader.SkipField();
			}
			else
			{
				retval.transforms = ReadList_ProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry_(reader);
			}
		}
		return retval;
	}

	/// <summary>
	/// Reads one transform entry as three strings. It opens no sub-item itself, so the reader must
	/// already be limited to the entry's message; otherwise the loop would go on reading the fields
	/// that follow the entry.
	/// </summary>
	private static ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry ReadProtoBlobEntityTransformsUpgrade_ProtoBlobEntityTransformsUpgradeEntry(global::ProtoBuf.ProtoReader reader, ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry retval = null)
	{
        if (retval == null) { retval = new ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.entityName = reader.ReadString();
                    break;
                case 2:
                    retval.propertyName = reader.ReadString();
                    break;
                case 3:
                    retval.propertyValue = reader.ReadString();
                    break;
                default:
                    reader.SkipField();
                    break;
            }
		}
		return retval;
	}

	/// <summary>
	/// Decodes only field 1 into mappings. With empty input the loop never runs and the new
	/// instance is returned with mappings as its constructor left it.
	/// </summary>
	private static ProtoBlobHeroesUpgrade ReadProtoBlobHeroesUpgrade(global::ProtoBuf.ProtoReader reader, ProtoBlobHeroesUpgrade retval = null)
	{
        if (retval == null) { retval = new ProtoBlobHeroesUpgrade(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			if (num != 1)
			{
				reader.SkipField();
			}
			else
			{
				retval.mappings = ReadDictionary_System_String_System_String_(reader);
			}
		}
		return retval;
	}

	/// <summary>
	/// Decodes a habitat. Fields 1 and 8 have no case, and neither does any number above 13 except
	/// 268, so all of those are skipped.
	/// </summary>
	private static ProtoCritterHabitat ReadProtoCritterHabitat(global::ProtoBuf.ProtoReader reader, ProtoCritterHabitat retval = null)
	{
        if (retval == null) { retval = new ProtoCritterHabitat(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    // feeds is a string-keyed dictionary of feed objects; the helper receives the
                    // reader right after field 2's header.
                    retval.feeds = ReadDictionary_System_String_ProtoCritterHabitatFeed_(reader);
                    break;
                case 3:
                    retval.icon = reader.ReadString();
                    break;
                case 4:
                    retval.xpItem = reader.ReadString();
                    break;
                case 5:
                    {
                        // Gathers a run of consecutive field 5 entries. The do body reads the
                        // first entry under the header already consumed, and TryReadFieldHeader
                        // consumes the next header only when it is also field 5, so any other
                        // number is left for the outer loop. Example: headers 5, 5, 5, 6 give
                        // three levels, and the outer loop then sees 6.
                        System.Collections.Generic.List<ProtoCritterHabitatLevel> enumerable = new System.Collections.Generic.List<ProtoCritterHabitatLevel>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            // Each level is its own nested message, so a sub-item is opened and
                            // closed per element and the level reader stops at that element's
                            // boundary.
                            ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            enumerable.Add(ReadProtoCritterHabitatLevel(reader, null));
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        // The array always holds at least one element because the do body runs
                        // before the first test. If field 5 shows up again after other fields, a
                        // new list is started and this assignment replaces the earlier array
                        // rather than extending it.
                        retval.levels = enumerable.ToArray();
                        break;
                    }
                case 6:
                    retval.expansionCosts = ReadDictionary_System_String_System_Int32_(reader);
                    break;
                case 7:
                    // uiBackground goes through its own helper rather than a plain integer read.
                    retval.uiBackground = ReadProtoCritterHabitat_UI_BACKGROUND(reader);
                    break;
                case 9:
                    retval.levelUnlock = reader.ReadInt32();
                    break;
                case 10:
                    retval.constructionTimeSeconds = reader.ReadInt32();
                    break;
                case 11:
                    retval.constructionAccelerationCashCost = reader.ReadInt32();
                    break;
                case 12:
                    retval.constructionLoot = reader.ReadString();
                    break;
                case 13:
                    retval.defaultCritterUIBackground = reader.ReadString();
                    break;
                case 268:
                    {
                        // Field 268 carries a nested message whose fields are read into this same
                        // retval: the recursive call runs the switch on the inner message until
                        // its boundary. For example, an outer icon "a" followed by a 268 block
                        // containing icon "b" leaves icon as "b". The recursive call returns the
                        // instance it was given, so the reassignment keeps the same object.
                        ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCritterHabitat(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes one habitat level. ReadProtoCritterHabitat wraps each call in its own sub-item,
    /// which is what keeps this loop from running on into the habitat's later fields.
    /// </summary>
    private static ProtoCritterHabitatLevel ReadProtoCritterHabitatLevel(global::ProtoBuf.ProtoReader reader, ProtoCritterHabitatLevel retval = null)
	{
        if (retval == null) { retval = new ProtoCritterHabitatLevel(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.xp = reader.ReadInt32();
                    break;
                case 2:
                    retval.rewardLocKey = reader.ReadString();
                    break;
                case 3:
                    retval.rewardIcon = reader.ReadString();
                    break;
                case 4:
                    retval.bonusLootTable = reader.ReadString();
                    break;
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Fields 2 to 14 map to critter properties, and field 269 merges a nested message into the
    /// same instance; field 1 and any other unlisted number is skipped.
    /// </summary>
    private static ProtoCritter ReadProtoCritter(global::ProtoBuf.ProtoReader reader, ProtoCritter retval = null)
	{
        if (retval == null) { retval = new ProtoCritter(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.visual = reader.ReadString();
                    break;
                case 3:
                    retval.visualUI = reader.ReadString();
                    break;
                case 4:
                    retval.visualUIBackground = reader.ReadString();
                    break;
                case 5:
                    retval.visualController = reader.ReadString();
                    break;
                case 6:
                    retval.overrideController = reader.ReadString();
                    break;
                case 7:
                    retval.lootTableId = reader.ReadString();
                    break;
                case 8:
                    // rarity is decoded by its own helper rather than a plain integer read.
                    retval.rarity = ReadProtoCritter_RARITY(reader);
                    break;
                case 9:
                    retval.habitatLevelRequired = reader.ReadInt32();
                    break;
                case 10:
                    retval.photoItem = reader.ReadString();
                    break;
                case 11:
                    retval.favoriteFeedIcon = reader.ReadString();
                    break;
                case 12:
                    {
                        // Repeated strings need no sub-items, since each string is read straight
                        // from its own field 12 entry. Adjacent entries "a" and "b" become an
                        // array of length 2, in input order.
                        System.Collections.Generic.List<string> enumerable = new System.Collections.Generic.List<string>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            enumerable.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        retval.specialDropIcons = enumerable.ToArray();
                        break;
                    }
                case 13:
                    retval.soundIdEnter = reader.ReadString();
                    break;
                case 14:
                    retval.lockScreenPriority = reader.ReadInt32();
                    break;
                case 269:
                    {
                        // Field 269 reads a nested message into this same retval. Its fields
                        // override any read earlier, and outer fields that come after it override
                        // them in turn.
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoCritter(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes a feed. There is no merge field here, and fields 2 and 3 use the same
    /// string-to-expression dictionary helper.
    /// </summary>
    private static ProtoCritterHabitatFeed ReadProtoCritterHabitatFeed(global::ProtoBuf.ProtoReader reader, ProtoCritterHabitatFeed retval = null)
	{
        if (retval == null) { retval = new ProtoCritterHabitatFeed(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.waitTime = reader.ReadInt32();
                    break;
                case 2:
                    retval.critterWeightExpressions = ReadDictionary_System_String_ProtoExpression_(reader);
                    break;
                case 3:
                    retval.critterFilterExpressions = ReadDictionary_System_String_ProtoExpression_(reader);
                    break;
                case 4:
                    {
                        // As with the other repeated strings, one array holds only a contiguous
                        // run of field 4 headers. A later separate run replaces it.
                        System.Collections.Generic.List<string> enumerable = new System.Collections.Generic.List<string>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            enumerable.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        retval.uiCritters = enumerable.ToArray();
                        break;
                    }
                case 5:
                    retval.uiPhotos = reader.ReadInt32();
                    break;
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes themed content. Four expression fields (3, 4, 8 and 9) are each read inside their
    /// own sub-item, while the lists at 11 and 12 go through helpers called straight after the
    /// header.
    /// </summary>
    private static ProtoThemedContent ReadProtoThemedContent(global::ProtoBuf.ProtoReader reader, ProtoThemedContent retval = null)
	{
        if (retval == null) { retval = new ProtoThemedContent(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.nameLocKey = reader.ReadString();
                    break;
                case 3:
                    {
                        // startTimeExpression and endTimeExpression use separate tokens. Each
                        // EndSubItem must get the token from its own StartSubItem, so these pairs
                        // must not be interleaved.
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.startTimeExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 4:
                    {
                        ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.endTimeExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        break;
                    }
                case 5:
                    retval.iconName = reader.ReadString();
                    break;
                case 6:
                    retval.eventOverLocKey = reader.ReadString();
                    break;
                case 7:
                    retval.finalFTUEQuestId = reader.ReadString();
                    break;
                case 8:
                    {
                        // artOnOffExpression and questOnOffExpression follow the same open, read,
                        // close pattern as the time expressions above.
                        ProtoBuf.SubItemToken token3 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.artOnOffExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token3, reader);
                        break;
                    }
                case 9:
                    {
                        ProtoBuf.SubItemToken token4 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.questOnOffExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token4, reader);
                        break;
                    }
                case 10:
                    retval.socialGiftItemId = reader.ReadString();
                    break;
                case 11:
                    // Unlike the string run at field 13, these lists are built by helpers. This
                    // method does not loop over their entries itself.
                    retval.phases = ReadList_ProtoThemedContentPhase_(reader);
                    break;
                case 12:
                    retval.socialGiftLoots = ReadList_ProtoThemedContentSocialGiftLoots_(reader);
                    break;
                case 13:
                    {
                        // topSortedStoredItems keeps the input order of a contiguous run of field
                        // 13 strings.
                        System.Collections.Generic.List<string> enumerable = new System.Collections.Generic.List<string>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            enumerable.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        retval.topSortedStoredItems = enumerable.ToArray();
                        break;
                    }
                case 272:
                    {
                        // Field 272 merges a nested message into the same object, so the values
                        // read last win.
                        ProtoBuf.SubItemToken token5 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoThemedContent(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token5, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Reads a phase's two strings. With no merge field, each call fills exactly one phase object.
    /// </summary>
    private static ProtoThemedContentPhase ReadProtoThemedContentPhase(global::ProtoBuf.ProtoReader reader, ProtoThemedContentPhase retval = null)
	{
        if (retval == null) { retval = new ProtoThemedContentPhase(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.questId = reader.ReadString();
                    break;
                case 2:
                    retval.iconName = reader.ReadString();
                    break;
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Reads a loot table id and a count. Nothing here checks the count's range, so zero or
    /// negative values pass through as given.
    /// </summary>
    private static ProtoThemedContentSocialGiftLoots ReadProtoThemedContentSocialGiftLoots(global::ProtoBuf.ProtoReader reader, ProtoThemedContentSocialGiftLoots retval = null)
	{
        if (retval == null) { retval = new ProtoThemedContentSocialGiftLoots(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.lootTableId = reader.ReadString();
                    break;
                case 2:
                    retval.socialGiftsNeeded = reader.ReadInt32();
                    break;
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes a boost template. type uses the same modifier-type helper as the BoostMod readers
    /// below, template is a string-to-string dictionary, and field 274 merges a nested message.
    /// </summary>
    private static ProtoBoostTemplate ReadProtoBoostTemplate(global::ProtoBuf.ProtoReader reader, ProtoBoostTemplate retval = null)
	{
        if (retval == null) { retval = new ProtoBoostTemplate(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 3:
                    retval.template = ReadDictionary_System_String_System_String_(reader);
                    break;
                case 4:
                    retval.applyOrder = reader.ReadInt32();
                    break;
                case 274:
                    {
                        // The nested message's fields overwrite type, template or applyOrder if it
                        // repeats them.
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoostTemplate(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes a boost configuration. Fields 6, 8 and 10 each go through their own enum helper, and
    /// the rarity helper at 8 is the same one the buy-offer reader uses for guaranteedType.
    /// </summary>
    private static ProtoBoostConfig ReadProtoBoostConfig(global::ProtoBuf.ProtoReader reader, ProtoBoostConfig retval = null)
	{
        if (retval == null) { retval = new ProtoBoostConfig(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.item = reader.ReadString();
                    break;
                case 3:
                    retval.target = reader.ReadString();
                    break;
                case 4:
                    retval.template = reader.ReadString();
                    break;
                case 5:
                    // templateParams is a string-to-string dictionary, read by the same helper as
                    // the template dictionary above.
                    retval.templateParams = ReadDictionary_System_String_System_String_(reader);
                    break;
                case 6:
                    retval.groupType = ReadProtoBoostConfig_Group(reader);
                    break;
                case 7:
                    retval.duration = reader.ReadInt32();
                    break;
                case 8:
                    retval.rarity = ReadProtoBoostConfig_Rarity(reader);
                    break;
                case 9:
                    retval.icon = reader.ReadString();
                    break;
                case 10:
                    retval.vfxType = ReadProtoBoostConfig_VFX_TYPE(reader);
                    break;
                case 11:
                    {
                        // additionalActivationCosts is a run of field 11 entries, each a nested
                        // string and int pair read inside its own sub-item. Two adjacent entries
                        // give an array of two KeyValuePair values in input order.
                        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>> enumerable = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            // This token belongs to one element only. The merge branch below uses
                            // a separate token2, so the two sub-items never share a token.
                            ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            enumerable.Add(ReadKeyValuePair_System_String_System_Int32_(reader));
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        retval.additionalActivationCosts = enumerable.ToArray();
                        break;
                    }
                case 275:
                    {
                        ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoBoostConfig(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes one buy offer. costCountExpression is its only nested message and has its own
    /// sub-item. There is no merge field, so field 1 and any number above 8 are skipped.
    /// </summary>
    private static SocialBoostBuyOffer ReadSocialBoostBuyOffer(global::ProtoBuf.ProtoReader reader, SocialBoostBuyOffer retval = null)
	{
        if (retval == null) { retval = new SocialBoostBuyOffer(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.item = reader.ReadString();
                    break;
                case 3:
                    retval.costCurrency = reader.ReadString();
                    break;
                case 4:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.costCountExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 5:
                    retval.cooldown = reader.ReadInt32();
                    break;
                case 6:
                    retval.scrollCount = reader.ReadInt32();
                    break;
                case 7:
                    // guaranteedType is decoded by the same rarity helper ProtoBoostConfig uses.
                    retval.guaranteedType = ReadProtoBoostConfig_Rarity(reader);
                    break;
                case 8:
                    retval.guaranteedCount = reader.ReadInt32();
                    break;
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes the manager: a run of buy offers at field 2, a level lock at field 3, and field 277
    /// merged back into the same instance.
    /// </summary>
    private static ProtoSocialBoostManager ReadProtoSocialBoostManager(global::ProtoBuf.ProtoReader reader, ProtoSocialBoostManager retval = null)
	{
        if (retval == null) { retval = new ProtoSocialBoostManager(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    {
                        System.Collections.Generic.List<SocialBoostBuyOffer> enumerable = new System.Collections.Generic.List<SocialBoostBuyOffer>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                            // ReadSocialBoostBuyOffer is called with retval left at its null
                            // default, so each element is a fresh object, limited to its own
                            // sub-item.
                            enumerable.Add(ReadSocialBoostBuyOffer(reader));
                            global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        // At least one offer is stored whenever field 2 appears. A second separate
                        // run of field 2 replaces this array.
                        retval.buyOffers = enumerable.ToArray();
                        break;
                    }
                case 3:
                    retval.levelLock = reader.ReadInt32();
                    break;
                case 277:
                    {
                        ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoSocialBoostManager(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes a news entry. showRequirements is a nested expression read inside a sub-item, and
    /// field 278 merges a nested message into the same object.
    /// </summary>
    private static ProtoGameNews ReadProtoGameNews(global::ProtoBuf.ProtoReader reader, ProtoGameNews retval = null)
	{
        if (retval == null) { retval = new ProtoGameNews(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    // The news type is decoded by its own enum helper.
                    retval.type = ReadProtoGameNews_NEWSTYPE(reader);
                    break;
                case 3:
                    retval.icon = reader.ReadString();
                    break;
                case 4:
                    retval.motdId = reader.ReadString();
                    break;
                case 5:
                    // externalURL is stored exactly as read; no format check happens here.
                    retval.externalURL = reader.ReadString();
                    break;
                case 6:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval.showRequirements = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 278:
                    {
                        ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoGameNews(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes an avatar: currency, amount, icon and an unlock expression, plus field 279 merged
    /// into the same instance.
    /// </summary>
    private static ProtoAvatar ReadProtoAvatar(global::ProtoBuf.ProtoReader reader, ProtoAvatar retval = null)
	{
        if (retval == null) { retval = new ProtoAvatar(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.currency = reader.ReadString();
                    break;
                case 3:
                    retval.amount = reader.ReadInt32();
                    break;
                case 4:
                    retval.icon = reader.ReadString();
                    break;
                case 5:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        // unlockExpression is a nested message, so it is bracketed by its own
                        // sub-item like the other expressions in this file.
                        retval.unlockExpression = ReadProtoExpression(reader);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
                case 279:
                    {
                        ProtoBuf.SubItemToken token2 = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoAvatar(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token2, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes matchmaking settings from fields 2 to 29. Most are strings; 18 and 24 are read as
    /// 64-bit integers, 4, 27 and 28 as 32-bit integers, and field 280 merges a nested message.
    /// </summary>
    private static ProtoMatchmaking ReadProtoMatchmaking(global::ProtoBuf.ProtoReader reader, ProtoMatchmaking retval = null)
	{
        if (retval == null) { retval = new ProtoMatchmaking(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 2:
                    retval.incentivizedKeyGrantFlag = reader.ReadString();
                    break;
                case 3:
                    retval.coOpIncentiveReward = reader.ReadString();
                    break;
                case 4:
                    retval.coOpIncentiveAmount = reader.ReadInt32();
                    break;
                case 5:
                    retval.incentivizedkeyGrantIcon = reader.ReadString();
                    break;
                case 6:
                    retval.MADBuckets = reader.ReadString();
                    break;
                case 7:
                    retval.LoginsBuckets = reader.ReadString();
                    break;
                case 8:
                    retval.LevelBuckets = reader.ReadString();
                    break;
                case 9:
                    retval.masterOnOff = reader.ReadString();
                    break;
                case 10:
                    retval.madBucketKey = reader.ReadString();
                    break;
                case 11:
                    retval.loginBucketKey = reader.ReadString();
                    break;
                case 12:
                    retval.levelBucketKey = reader.ReadString();
                    break;
                case 13:
                    retval.timestampKey = reader.ReadString();
                    break;
                case 14:
                    retval.dataCollectionExperiment = reader.ReadString();
                    break;
                case 15:
                    retval.medianMadBucketKey = reader.ReadString();
                    break;
                case 16:
                    retval.medianLoginBucketKey = reader.ReadString();
                    break;
                case 17:
                    retval.medianLevelBucketKey = reader.ReadString();
                    break;
                case 18:
                    // Read as a 64-bit value, unlike the 32-bit counts nearby.
                    retval.alliancePlayerValuesUpdateFrequency = reader.ReadInt64();
                    break;
                case 19:
                    retval.coOpsFTUEID = reader.ReadString();
                    break;
                case 20:
                    retval.MADWeightFallback = reader.ReadString();
                    break;
                case 21:
                    retval.LoginsWeightFallback = reader.ReadString();
                    break;
                case 22:
                    retval.CurrentLevelWeightFallback = reader.ReadString();
                    break;
                case 23:
                    retval.coOpStateDuringRampFlag = reader.ReadString();
                    break;
                case 24:
                    // keyPickIncentiveCoolDown is the other 64-bit field in this message.
                    retval.keyPickIncentiveCoolDown = reader.ReadInt64();
                    break;
                case 25:
                    retval.keyPickIncentiveKey = reader.ReadString();
                    break;
                case 26:
                    retval.joinCoOpMOTDExperiment = reader.ReadString();
                    break;
                case 27:
                    // The minimum and maximum member counts are read independently; nothing here
                    // checks that the minimum does not exceed the maximum.
                    retval.minimumNumberOfMembers = reader.ReadInt32();
                    break;
                case 28:
                    retval.maximumNumberOfMembers = reader.ReadInt32();
                    break;
                case 29:
                    retval.guildInviteStatus = reader.ReadString();
                    break;
                case 280:
                    {
                        // Field 280 reads a nested matchmaking message into this same instance, so
                        // any of the 28 fields above can be overridden by it.
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadProtoMatchmaking(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Decodes one of six boost modifier types whose readers share fields 1 to 4 (id, boostId,
    /// type, amount). None of these six readers has a case for fields 5 to 7, so those numbers are
    /// skipped. This one has nothing beyond the shared four except its 788 merge field.
    /// </summary>
    private static BoostModAsymDrop ReadBoostModAsymDrop(global::ProtoBuf.ProtoReader reader, BoostModAsymDrop retval = null)
	{
        if (retval == null) { retval = new BoostModAsymDrop(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.boostId = reader.ReadString();
                    break;
                case 3:
                    // type uses the same modifier-type helper as ProtoBoostTemplate.
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 4:
                    retval.amount = reader.ReadInt32();
                    break;
                case 788:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadBoostModAsymDrop(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Adds itemId and waitTimeType at fields 8 and 9 on top of the shared four, the same layout as
    /// BoostModGrowTime but with its own merge number, 790.
    /// </summary>
    private static BoostModCraftingFrenzy ReadBoostModCraftingFrenzy(global::ProtoBuf.ProtoReader reader, BoostModCraftingFrenzy retval = null)
	{
        if (retval == null) { retval = new BoostModCraftingFrenzy(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.boostId = reader.ReadString();
                    break;
                case 3:
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 4:
                    retval.amount = reader.ReadInt32();
                    break;
                case 8:
                    retval.itemId = reader.ReadString();
                    break;
                case 9:
                    retval.waitTimeType = reader.ReadString();
                    break;
                case 790:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadBoostModCraftingFrenzy(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Has the widest layout of the modifier readers: the shared four plus a repeated sourceIds
    /// run, an item id, an operation enum, a source item id for the amount, a filter string, and a
    /// multiplier.
    /// </summary>
    private static BoostModDoobers ReadBoostModDoobers(global::ProtoBuf.ProtoReader reader, BoostModDoobers retval = null)
	{
        if (retval == null) { retval = new BoostModDoobers(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.boostId = reader.ReadString();
                    break;
                case 3:
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 4:
                    retval.amount = reader.ReadInt32();
                    break;
                case 8:
                    {
                        // sourceIds collects a contiguous run of field 8 strings. A separate later
                        // run replaces the array rather than appending.
                        System.Collections.Generic.List<string> enumerable = new System.Collections.Generic.List<string>(0);
                        int fieldNumber = reader.FieldNumber;
                        do
                        {
                            enumerable.Add(reader.ReadString());
                        }
                        while (reader.TryReadFieldHeader(fieldNumber));
                        retval.sourceIds = enumerable.ToArray();
                        break;
                    }
                case 9:
                    retval.itemId = reader.ReadString();
                    break;
                case 10:
                    retval.operation = ReadBoostModDoobers_OPERATION(reader);
                    break;
                case 11:
                    retval.amountFromItemId = reader.ReadString();
                    break;
                case 12:
                    // filterExpression is stored here as a plain string, unlike the parsed
                    // ProtoExpression fields elsewhere in this file.
                    retval.filterExpression = reader.ReadString();
                    break;
                case 13:
                    // multiplier is read through the ReadFloat helper rather than a direct reader
                    // call.
                    retval.multiplier = ReadFloat(reader);
                    break;
                case 791:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadBoostModDoobers(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Same layout as the crafting frenzy reader: the shared four, itemId at 8, waitTimeType at 9,
    /// with 784 as its merge field.
    /// </summary>
    private static BoostModGrowTime ReadBoostModGrowTime(global::ProtoBuf.ProtoReader reader, BoostModGrowTime retval = null)
	{
        if (retval == null) { retval = new BoostModGrowTime(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.boostId = reader.ReadString();
                    break;
                case 3:
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 4:
                    retval.amount = reader.ReadInt32();
                    break;
                case 8:
                    retval.itemId = reader.ReadString();
                    break;
                case 9:
                    retval.waitTimeType = reader.ReadString();
                    break;
                case 784:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadBoostModGrowTime(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Only the shared four fields, plus field 787 merged into the same instance.
    /// </summary>
    private static BoostModHelpingHandInterval ReadBoostModHelpingHandInterval(global::ProtoBuf.ProtoReader reader, BoostModHelpingHandInterval retval = null)
	{
        if (retval == null) { retval = new BoostModHelpingHandInterval(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.boostId = reader.ReadString();
                    break;
                case 3:
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 4:
                    retval.amount = reader.ReadInt32();
                    break;
                case 787:
                    {
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadBoostModHelpingHandInterval(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
    }

    /// <summary>
    /// Only the shared four fields, plus field 789 merged into the same instance.
    /// </summary>
    private static BoostModInstantFinish ReadBoostModInstantFinish(global::ProtoBuf.ProtoReader reader, BoostModInstantFinish retval = null)
	{
        if (retval == null) { retval = new BoostModInstantFinish(); }
        int num;
		while ((num = reader.ReadFieldHeader()) > 0)
		{
			switch (num)
			{
                case 1:
                    retval.id = reader.ReadString();
                    break;
                case 2:
                    retval.boostId = reader.ReadString();
                    break;
                case 3:
                    retval.type = ReadBoostModifierType(reader);
                    break;
                case 4:
                    retval.amount = reader.ReadInt32();
                    break;
                case 789:
                    {
                        // As in the other modifier readers, the nested message is read into the
                        // same instance. The method returns that instance once the outer loop
                        // reaches the end of its message.
                        ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
                        retval = ReadBoostModInstantFinish(reader, retval);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
                        break;
                    }
				default:
					reader.SkipField();
					break;
            }
		}
		return retval;
	}
}
