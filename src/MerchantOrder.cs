/// <summary>
/// Groups a merchant's offers under a level range and a loot table id, with offers starting as an
/// empty array.
/// </summary>
public class MerchantOrder
{
    public string id { get; set; }
    public string merchantId { get; set; }
    public int minLevel { get; set; }
    public int maxLevel { get; set; }
    public string lootTableId { get; set; }
    public MerchantOffer[] offers { get; set; }

    public MerchantOrder()
    {
        this.offers = new MerchantOffer[0];
    }
}
