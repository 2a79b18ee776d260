/*
 * Client identifiers with explicit, non-contiguous numeric values; for example, iPad is 25 and
 * AndroidTablet is 13.
 */
namespace Legacy.Wellezo.Dravalin
{
    public enum DRAVALINClientID
    {
        Web = 1,
        iPhone = 2,
        iPad = 25,
        AndroidPhone = 3,
        AndroidTablet = 13,
        Kindle = 24,
        WP8 = 26,
        Metro = 27
    }
}
