/*
 * Contract with one method that takes an untyped object and returns a bool.
 */
namespace Legacy.Wellezo.Dravalin
{
    public interface ILoadJson
    {
        bool LoadJson(object obj);
    }
}
