namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Represents the types of goods that track will track.
    /// </summary>
    public enum GoodsType
    {
      /// <summary>
      /// Consumable goods, these are goods that are consumed after use.
      /// </summary>
      Consumable,
      /// <summary>
      /// Durable goods, these are goods that are durable and not consumed after use.
      /// </summary>
      Durable,
    }
}
