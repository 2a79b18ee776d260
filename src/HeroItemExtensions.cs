/*
 * Builds a localization token for an item's display name, picking a hero, mill or generic key from
 * the data's runtime type.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;

public static class HeroItemExtensions
{
    public static ILocalizerToken GetItemNameToken(this ProtoData protoData, int count = int.MinValue)
    {
        if (protoData is ProtoHero)
        {
            ProtoHero protoHero = protoData as ProtoHero;
            return ZLoc.TN(protoHero.GetItemName(), protoHero.gender);
        }
        if (protoData is ProtoMill)
        {
            ProtoMill protoMill = protoData as ProtoMill;
            string millKey = protoMill.id;
            // Mills whose alternate-visual expression evaluates true use the "_alt" key, so id "x"
            // looks up "x_alt_name".
            if (protoMill.altVisualExpression != null && protoMill.altVisualExpression.EvaluateOrDefault(false))
            {
                millKey += "_alt";
            }
            return ZLoc.TK("Item", millKey + "_name", "", count);
        }
        return ZLoc.TK("Item", protoData.id + "_name", "", count);
    }
}
