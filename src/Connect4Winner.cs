/// <summary>
/// Holds one winning line's offers; the constructor replaces the default array, and Set ignores
/// indices outside 0 to 3.
/// </summary>
public class Connect4Winner
{
    public Connect4Offer[] offers = new Connect4Offer[Connect4OfferSet.GRID_SIZE];

    public Connect4Winner(Connect4Offer[] offers)
    {
        this.offers = offers;
    }

    public void Set(Connect4Offer offer, int index)
    {
        if (index >= 0 && index < Connect4OfferSet.GRID_SIZE)
        {
            offers[index] = offer;
        }
    }
}
