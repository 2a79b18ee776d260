using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
	[ProtoContract]
	[ProtoDerivedFromData(207, typeof(ProtoData))]
	[ProtoLandExpansionValidator()]
	public class ProtoLandExpansion : ProtoData
	{
		/// <summary>
		/// x, y and position carry no ProtoMember, so they are never stored and are zero after a
		/// load.
		/// </summary>
		public int x;
		public int y;
		public Vector3 position;
		/// <summary>
		/// Gets or sets the hero required to unlock this plot
		/// </summary>
		/// <value>The hero.</value>
		[ProtoMember(3, IsRequired = false)]
		public string hero {get; set;}
		
		/// <summary>
		/// Gets or sets the player level required to unlock this plot
		/// </summary>
		[ProtoMember(8, IsRequired = false)]
		public int unlockLevel {get; set;}
		
		/// <summary>
		/// Gets or sets the amount of coins required to unlock this plot
		/// </summary>
		[ProtoMember(10, IsRequired = false)]
		public int unlockCoins {get; set;}
		
		/// <summary>
		/// Gets or sets the loot table used to roll for the reward received when using this plot to unlock a new hero
		/// </summary>
		[ProtoMember(12, IsRequired = true)]
		public string lootTableId {get; set;}
		
		/// <summary>
		/// Gets or sets the buildable costTo use this plot item.
		/// </summary>
		[ProtoMember(13, IsRequired = false)]
		public string buildItem {get; set;}
		
		/// <summary>
		/// Gets or sets the buildable cost amount to use this plot item.
		/// </summary>
		[ProtoMember(14, IsRequired = false)]
		public int buildAmount {get; set;}
		
		/// <summary>
		/// Gets or sets the prefab type that will spawn in this position
		/// </summary>
		[ProtoMember(16, IsRequired = false)]
		public string dc_plotContains { get; set; }

		/// <summary>
		/// The minimum level that this expansion needs to be before we start offering the buy through pill
		/// </summary>
		[ProtoMember(17, IsRequired = false)]
		public int minUnlockLevelBuyThrough { get; set; }

		/// <summary>
		/// Field numbers skip several values; stored records rely on these exact numbers.
		/// </summary>
		[ProtoMember(18, IsRequired = false)]
		public string customPurchaseText { get; set; }

		[ProtoMember(19, IsRequired = false)]
		public string customErrorText { get; set; }

		[ProtoMember(20, IsRequired = false)]
		public string customIcon { get; set; }

		/// <summary>
		/// Determines if the cell is a water cell
		/// </summary>
		[ProtoMember(21, IsRequired = false)]
		public bool waterExpansion { get; set; }

		/// <summary>
		/// The debris prefab to place when encountering this cell
		/// </summary>
		[ProtoMember(22, IsRequired = false)]
		public string debrisPrefab { get; set; }

		/// <summary>
		/// Spare part rider requirements
		/// </summary>
		[ProtoMember(23, IsRequired = false)]
		public int aSymPartRareAmount { get; set; }

		[ProtoMember(24, IsRequired = false)]
		public int aSymPartUncommonAmount { get; set; }

		[ProtoMember(25, IsRequired = false)]
		public int aSymPartCommonAmount { get; set; }

		/// <summary>
		/// Stops this expansion from being open unless adjacent to a bought one.
		/// </summary>
		[ProtoMember(26, IsRequired = false)]
		public bool enforceAdjacency { get; set; }

		/// <summary>
		/// Set only on the spare part path; the habitat path returns a fresh array and leaves this
		/// untouched.
		/// </summary>
		private KeyValuePair<string, int>[] _costRequirements;

		/// <summary>
		/// The order is fixed as rare, uncommon, common, and each item id comes from a named
		/// setting.
		/// </summary>
		public KeyValuePair<string, int>[] GetCostRequirements()
		{
			// dc_plotContains is not required, so a null value falls through to the spare part
			// path.
			if (this.dc_plotContains != null && this.dc_plotContains.Contains("CritterHabitat"))
			{
				ProtoCritterHabitat costHabitat = PelneVexDatabase.GetDataByTypeAndId<ProtoCritterHabitat>(this.hero);
				// The habitat id is read from hero, so for habitat plots that field holds a
				// habitat id.
				return (costHabitat.expansionCosts.ToArray<KeyValuePair<string, int>>());
			}

			// Rebuilt on every call, so callers get a new array each time.
			_costRequirements = new KeyValuePair<string, int>[3];

			ProtoSetting asymRareSettings = PelneVexDatabase.GetSetting("AsymPartRare_exp_setting");
			ProtoSetting asymUncommonSettings = PelneVexDatabase.GetSetting("AsymPartUncommon_exp_setting");
			ProtoSetting asymCommonSettings = PelneVexDatabase.GetSetting("AsymPartCommon_exp_setting");
				
			_costRequirements[0] = new KeyValuePair<string, int>(asymRareSettings.stringValue, aSymPartRareAmount);
			_costRequirements[1] = new KeyValuePair<string, int>(asymUncommonSettings.stringValue, aSymPartUncommonAmount);
			_costRequirements[2] = new KeyValuePair<string, int>(asymCommonSettings.stringValue, aSymPartCommonAmount);

			return _costRequirements;
		}

		/// <summary>
		/// True when any of the three part amounts is positive.
		/// </summary>
		public bool HasCostRequirements()
		{
			return (aSymPartRareAmount > 0) || (aSymPartUncommonAmount > 0) || (aSymPartCommonAmount > 0);
		}
	}
