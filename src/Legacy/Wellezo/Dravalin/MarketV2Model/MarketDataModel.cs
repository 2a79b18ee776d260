/*
 * Holds one market item's values as nullable fields and keeps them in sync with JSON-style
 * dictionaries. Each instance subscribes to MarketV2Manager's zoom-update event when it is
 * constructed. When an update names this item's MarketId, LoadJson merges the dictionary into the
 * fields, builds or refreshes the attached entity and raises OnUpdate, and the handler then raises
 * the static OnModelUpdated. SaveJson writes back only the fields that are set, and LoadFromItem
 * copies another model through that same round trip. Dispose, also called from the finalizer,
 * removes the subscription.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.MarketV2Entity;

namespace Legacy.Wellezo.Dravalin.MarketV2Model
{
    public class MarketDataModel : ILoadJson, ISaveJson, IDisposable
    {
        public event Action OnUpdate;
        public static event Action<string, MarketV2EntityType, MarketDataModel> OnModelUpdated;

        public string   Style;
        public string   AppId;
        public string   MarketId;
        public string   OwnerId;
        public string   BuyerId;
        /// <summary>
        /// Null means the value has not been received; LoadJson keeps the current value when a key
        /// is absent, and SaveJson leaves out null fields.
        /// </summary>
        public MarketV2ItemState? State;
        public int?     Quantity;
        public int?     BuyPrice;
        public int?     Buys;
        public int?     Rank;
        public long?    RankStartTime;
        public long?    RankEndTime;
        public long?    StartTime;
        public long?    BuyTime;
        public long?    EndTime;

        /// <summary>
        /// The last entity dictionary seen, replaced by LoadJson, SetEntity and SaveJson.
        /// </summary>
        public Dictionary<string,object> RawEntity;

        MarketV2EntityBase EntityBase;

        public MarketV2EntityType GetEntityType()
        {
            return (EntityBase != null) ? EntityBase.EntityType : MarketV2EntityType.Invalid;
        }

        public MarketDataModel()
        {
            // The static event holds a reference to this instance until Dispose removes the
            // handler.
            MarketV2Manager.OnZoomUpdatedItem += OnItemZoomUpdate;
        }

        ~MarketDataModel()
        {
            this.Dispose();
        }
        public void Dispose()
        {
            MarketV2Manager.OnZoomUpdatedItem -= OnItemZoomUpdate;
        }

        void OnItemZoomUpdate(string type, string itemId, Dictionary<string,object> dataDict)
        {
            // An empty itemId never matches, even when MarketId is also empty.
            if(!String.IsNullOrEmpty(itemId) && itemId == MarketId)
            {
                // The result of LoadJson is not checked, so OnModelUpdated is raised even when
                // stale data was rejected.
                this.LoadJson(dataDict);
                if( OnModelUpdated != null )
                {
                    OnModelUpdated(type, GetEntityType(), this);
                }
            }
        }

        public void LoadFromItem(MarketDataModel item)
        {
            // Two models whose MarketId is null also compare equal here.
            if(item!=null && item.MarketId == MarketId)
            {
                // Fields that are null on item are left out by SaveJson, so the matching fields
                // here keep their current values.
                this.LoadJson(item.SaveJson());
            }
        }

        public T GetEntity<T>() where T : MarketV2EntityBase
        {
            return EntityBase as T;
        }

        public void SetEntity(MarketV2EntityBase entity)
        {
            EntityBase  = entity;
            // This dictionary comes straight from the entity and lacks the entityType key that
            // SaveJson adds.
            RawEntity   = (entity!=null)? entity.SaveJson() : null;
        }

        public bool LoadJson(object obj)
        {
            Dictionary<string,object> data = obj as Dictionary<string, object>;
            if(data == null)
                return false;
            
            // race condition catch: ignore updates older than the current state
            int buys = data.GetNullableInt32("buys", (int?) null) ?? 0;
            // For example, if Buys is 3 and the incoming buys is 2, nothing is changed and
            // OnUpdate is not raised. A missing "buys" counts as 0, so once Buys is positive, any
            // update without it is rejected.
            if( buys < (Buys??0) )
            {
                return false;
            }
            
            Style        = data.GetOrDefault("style"     , this.Style);
            AppId        = data.GetOrDefault("appId"     , this.AppId);
            MarketId     = data.GetOrDefault("marketId"  , this.MarketId);
            OwnerId      = data.GetOrDefault("ownerId"   , this.OwnerId);
            BuyerId      = data.GetOrDefault("buyerId"   , this.BuyerId);
            
            // State is parsed by enum name; a missing or unparseable value leaves State unchanged.
            string state  = data.GetOrDefault("state", (string)null);
            try
            {
                if(state!=null)
                    State = (MarketV2ItemState) Enum.Parse(typeof(MarketV2ItemState), state);
            }
            catch{}
            
            Quantity      = data.GetNullableInt32("qty", this.Quantity);
            BuyPrice      = data.GetNullableInt32("buyPrice", this.BuyPrice);
            Buys          = data.GetNullableInt32("buys", this.Buys);
            Rank          = data.GetNullableInt32("rank", this.Rank);
            
            RankStartTime = data.GetNullableInt64("rankStartTime", this.RankStartTime);
            RankEndTime   = data.GetNullableInt64("rankEndTime", this.RankEndTime);
            StartTime     = data.GetNullableInt64("startTime", this.StartTime);
            BuyTime       = data.GetNullableInt64("buyTime", this.BuyTime);
            EndTime       = data.GetNullableInt64("endTime", this.EndTime);
            
            if(data.ContainsKey("entity"))
            {
                RawEntity = data.GetDictionary("entity");
                if(RawEntity != null)
                {
                    // An existing entity is reloaded in place, so a differing type in the incoming
                    // data does not replace it.
                    if(EntityBase!=null)
                    {
                        EntityBase.LoadJson(RawEntity);
                    }
                    else
                    {
                        EntityBase = CreateEntityFromJson(RawEntity);
                    }
                }
            }
            
            // Raised only after an update has been accepted.
            if(OnUpdate!=null)
                OnUpdate();
            
            return true;
        } //LoadJson
        
        public Dictionary<string, object> SaveJson()
        {
            var data = new Dictionary<string, object>();
            {
                if(Style  != null) data["style"    ] = Style;
                if(AppId  != null) data["appId"    ] = AppId;
                if(MarketId!= null)data["marketId" ] = MarketId;
                if(OwnerId!= null) data["ownerId"  ] = OwnerId;
                if(BuyerId!= null) data["buyerId"  ] = BuyerId;
                // State is written as its integer value, not its name.
                if(State.HasValue)data["state"     ] = (int) State;

                if(Quantity.HasValue )   data["qty"        ] = (int)Quantity;
                if(BuyPrice.HasValue )   data["buyPrice"   ] = (int)BuyPrice;
                if(Buys.HasValue )       data["buys"       ] = (int)Buys;
                if(Rank.HasValue )       data["rank"       ] = (int)Rank;
                if(RankStartTime.HasValue)  data["rankStartTime"] = (Int64) RankStartTime;
                if(RankEndTime.HasValue )   data["rankEndTime"  ] = (Int64) RankEndTime;
                if(StartTime.HasValue )   data["startTime"  ] = (Int64) StartTime;
                if(BuyTime.HasValue)      data["buyTime"    ] = (Int64) BuyTime;
                if(EndTime.HasValue)      data["endTime"    ] = (Int64) EndTime;

                if(EntityBase != null)
                {
                    // Refreshing RawEntity here keeps it equal to the entity's current state
                    // before it is tagged with the entity type taken from the runtime type.
                    RawEntity = EntityBase.SaveJson();
                    if(RawEntity != null)
                    {
                        RawEntity["entityType"] = (int) MarketV2EntityBase.GetEntityType(EntityBase.GetType());
                        data["entity"] = RawEntity;
                    }
                }
            }
            return data;
        } //SaveJson
        
        MarketV2EntityBase CreateEntityFromJson(Dictionary<string,object> data)
        {
            if(data == null)
                return null;

            Type entityType = MarketV2EntityBase.GetTypeFromJson(data);
            if(entityType == null)
                return null;

            // The entity type needs a constructor that takes this model as its only argument,
            // since Activator.CreateInstance throws when none matches.
            MarketV2EntityBase entity = Activator.CreateInstance(entityType, this) as MarketV2EntityBase;
            if(entity != null)
            {
                entity.LoadJson(data);
            }
            
            return entity;
        }
    } // class MarketDataModel
} //namespace
