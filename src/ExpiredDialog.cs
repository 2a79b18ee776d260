/// <summary>
/// Describes an expired item from a single proto id passed to Initialize, and any other model count
/// leaves the id unset. Every property looks the id up again in the database under a different
/// proto type or interface. Each one falls back to an empty string or false when the id is empty or
/// the lookup fails, and the market category falls back to buildings. show3DModel is true for any
/// hero, or for a mill that has a UI visual. OpenMarket opens the market on the item's category, so
/// an unknown item opens the buildings category.
/// </summary>
public class ExpiredDialog : ViewModelBase
{   
    string _protoId;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        if (models == null || models.Length != 1)
        {
            return;
        }

        _protoId = models[0].ToString();
    }

    public string getProtoId
    {
        get
        {
            if (string.IsNullOrEmpty(_protoId))
                return string.Empty;

            return _protoId;
        }
    }

    public string getName
    {
        get
        {
            if (string.IsNullOrEmpty(_protoId))
                return string.Empty;

            var data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_protoId);

            if (data != null)
            {
                return data.GetItemName();
            }

            return string.Empty;
        }
    }

    public string getTitle
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_protoId);

                if (data != null)
                {
                    return data.GetItemExpiredTitleKey();
                }
            }

            return string.Empty;
        }
    }

    public string getDescription
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(_protoId);

                if (data != null)
                {
                    return data.GetItemExpiredDescriptionKey();
                }
            }

            return string.Empty;
        }
    }

    public bool show3DModel
    {
        get
        {
            if(!string.IsNullOrEmpty(_protoId))
            {
                var heroData = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(_protoId);

                if (heroData != null)
                {
                    return true;
                }

                var millData = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(_protoId);

                if (millData != null && !string.IsNullOrEmpty(millData.visualUI))
                {
                    return true;
                }
            }
        
            return false;
        }
    }

    public string getIcon
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                var protoWithIcon = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(_protoId);

                if (protoWithIcon != null)
                {
                    return protoWithIcon.marketIcon;
                }
            }

            return string.Empty;
        }
    }

    public string getUIVisual
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                var protoWithVisual = PelneVexDatabase.GetDataByTypeAndId<IProtoVisual>(_protoId);

                if (protoWithVisual != null)
                {
                    return protoWithVisual.visualUI;
                }
            }

            return string.Empty;
        }
    }

    public int itemMarketCategory
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                var protoWithCategory = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(_protoId);

                if (protoWithCategory != null)
                {
                    return protoWithCategory.marketCategory;
                }
            }

            return (int)MarketCategory.BUILDINGS;
        }
    }

    public void OpenMarket()
    {
            var currentCategory = (MarketCategory)itemMarketCategory;

            Market.OpenDialog(currentCategory);
    }
}
