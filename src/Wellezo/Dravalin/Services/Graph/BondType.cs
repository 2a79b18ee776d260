/*
 * Bond kinds; Friend is 0, so default(BondType) is Friend.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum BondType
    {
      Friend,
      Family
    }
}
