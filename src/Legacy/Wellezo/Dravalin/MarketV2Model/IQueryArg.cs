/*
 * Single-method GetQuery contract with the same shape as the LambdaModel IQueryArg, in a separate
 * namespace.
 */
namespace Legacy.Wellezo.Dravalin.MarketV2Model
{
    public interface IQueryArg
    {
        string GetQuery();
    }
}
