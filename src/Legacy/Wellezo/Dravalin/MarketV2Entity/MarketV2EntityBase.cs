/*
 * Defines the shared base for market entities: a tag list, a parent market item, and a JSON
 * load/save shape that subclasses fill in. A static registry links entity enum values to concrete
 * classes. Constructors derive the entity type by reverse lookup on the runtime class. LoadJson
 * reads the type and tags, then delegates to the subclass. SaveJson writes the type as an int,
 * then subclass fields, then tags. The static helpers turn a JSON dictionary into the concrete
 * Type to instantiate.
 */
#pragma warning disable 0618

using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Model;

namespace Legacy.Wellezo.Dravalin.MarketV2Entity
{
	public abstract class MarketV2EntityBase : ILoadJson, ISaveJson
	{
		public const string ENTITY_ID_KEY = "entityType";
		private const string KEY_ENTITY_TAGS = "tags";

		/// <summary>
		/// Two enum values map to MarketV2EntitySocial. A reverse lookup by type therefore returns
		/// whichever matching entry the enumeration yields first, so a social entity built by a
		/// constructor gets one of the two social values. LoadJson later overwrites that with the
		/// stored value.
		/// </summary>
		public static readonly Dictionary<MarketV2EntityType, Type> EntityTypeToTypeDict = new Dictionary<MarketV2EntityType, Type>()
		{
			{ MarketV2EntityType.SocialGift, typeof(MarketV2EntitySocial)},
			{ MarketV2EntityType.SocialRequest, typeof(MarketV2EntitySocial)},
			{ MarketV2EntityType.InviteReward, typeof(MarketV2EntityInviteReward)},
			{ MarketV2EntityType.SocialBoost, typeof(MarketV2EntityBoost)},
		};

		protected MarketDataModel _parentItem;

		/// <summary>
		/// Stays Invalid until a constructor or LoadJson sets it.
		/// </summary>
		private MarketV2EntityType _entityType = MarketV2EntityType.Invalid;

		protected List<string> _tags;

		public MarketDataModel ParentItem { get { return _parentItem; } }
		public MarketV2EntityType EntityType { get { return _entityType; } }
		public List<string> Tags { get { return _tags; } }


		public MarketV2EntityBase()
		{
			// A subclass that has no entry in EntityTypeToTypeDict gets Invalid here.
			_entityType = GetEntityType(this);
		}

		public MarketV2EntityBase(MarketDataModel parentItem)
		{
			_parentItem = parentItem;
			_entityType = GetEntityType(this);
		}

		public void SetParentItem(MarketDataModel parentItem)
		{
			_parentItem = parentItem;
		}

		public void SetTags(List<string> tags)
		{
			// Keeps the caller's list itself, so later changes to that list show up in Tags; null
			// is accepted and reads as "no tags".
			_tags = tags;
		}

		public void AddTag(string tag)
		{
			// The HasTag check keeps tags unique; the list is created lazily on the first valid
			// tag.
			if(String.IsNullOrEmpty(tag) || HasTag(tag)) { /* Tag is empty or already exists, don't add. */ return; }
			
			// Initialize if null.
			if(_tags == null) { _tags = new List<string>(); }

			_tags.Add(tag);
		}

		public bool HasTag(string tag)
		{
			if(Tags == null) { return false; }
			for(int i = 0; i < Tags.Count; i++)
			{
				// Exact, case-sensitive string equality.
				if(Tags[i] == tag) { return true; }
			}
			return false;
		}

		public bool HasTagPrefix(string tagPrefix)
		{
			if(Tags == null) { return false; }
			for(int i = 0; i < Tags.Count; i++)
			{
				// Null entries are skipped; a null tagPrefix makes StartsWith throw.
				if(Tags[i] != null && Tags[i].StartsWith(tagPrefix)) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Returns the first tag that has the specified prefix.
		/// If no tags match the specified prefix, NULL is returned
		/// </summary>
		/// <param name="tagPrefix"></param>
		/// <returns></returns>
		public string GetTagWithPrefix(string tagPrefix)
		{
			if(Tags == null) { return null; }
			for(int i = 0; i < Tags.Count; i++)
			{
				if(Tags[i] != null && Tags[i].StartsWith(tagPrefix)) { return Tags[i]; }
			}
			return null;
		}

		public string GetTagString()
		{
			if (Tags == null) { return null; }
			// Example: tags ["a","b"] give "a;b", an empty list gives "", and a null list gives
			// null.
			return string.Join(";", Tags.ToArray());
		}

		public bool LoadJson(System.Object obj)
		{
			Dictionary<string, object> obj_dict = obj as Dictionary<string, object>;
			if(obj_dict == null)
			{
				return false;
			}

			// The stored type replaces the one the constructor derived; a missing or unknown
			// number yields Invalid.
			_entityType = GetEntityTypeFromJson(obj_dict);

			_tags = obj_dict.GetList<string>(KEY_ENTITY_TAGS);

			// LoadJson returns whatever the subclass reports, after type and tags are already
			// replaced.
			return LoadEntityFromDict(obj_dict);
		}

		/// <summary>
		/// Saves the json.
		/// </summary>
		/// <returns>The json.</returns>
		public Dictionary<string, object> SaveJson()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			// Written as an int to match the int read in GetEntityTypeFromJson.
			dict[ENTITY_ID_KEY] = (int)_entityType;

			SaveEntityToDict(dict);

			// Null or empty tag lists are left out of the output entirely.
			if(_tags != null && _tags.Count > 0)
			{
				dict[KEY_ENTITY_TAGS] = _tags;
			}

			return dict;
		}


		protected abstract bool LoadEntityFromDict(Dictionary<string, object> dict);

		protected abstract void SaveEntityToDict(Dictionary<string, object> dict);


		public static MarketV2EntityType GetEntityType(Type entityType)
		{
			foreach(KeyValuePair<MarketV2EntityType, Type> kvp in EntityTypeToTypeDict)
			{
				if(kvp.Value == entityType) { return kvp.Key; }
			}

			return MarketV2EntityType.Invalid;
		}

		public static MarketV2EntityType GetEntityType(MarketV2EntityBase entity)
		{
			Type type = entity.GetType();
			return GetEntityType(type);
		}

		public static MarketV2EntityType GetEntityTypeFromJson(Dictionary<string, object> json)
		{
			if(json != null)
			{
				// Enum.IsDefined rejects numbers with no named member, so an out-of-range value
				// such as 999 becomes Invalid instead of an unnamed enum value.
				int entityTypeInt = json.GetOrDefault(ENTITY_ID_KEY, -1);
				if(Enum.IsDefined(typeof(MarketV2EntityType), entityTypeInt))
				{
					return (MarketV2EntityType)entityTypeInt;
				}
			}

			return MarketV2EntityType.Invalid;
		}

		public static Type GetTypeFromJson(Dictionary<string, object> json)
		{
			MarketV2EntityType id = GetEntityTypeFromJson(json);
			return GetTypeFromEntityType(id);
		}

		public static Type GetTypeFromEntityType(MarketV2EntityType id)
		{
			// Returns null for Invalid or any value not registered in the dictionary.
			if(EntityTypeToTypeDict.ContainsKey(id)) { return EntityTypeToTypeDict[id]; }
			return null;
		}
	}

}
#pragma warning restore 0618
