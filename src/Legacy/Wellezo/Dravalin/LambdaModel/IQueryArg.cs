/*
 * Contract for arguments that produce their query text through GetQuery.
 */
namespace Legacy.Wellezo.Dravalin.LambdaModel
{
    public interface IQueryArg
    {
        string GetQuery();
    }
}
