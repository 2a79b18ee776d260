using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

internal class SellerOffers
{
	public string seller;
	public List<SeafarerOffer> offers;
	public SellerOffers( string pSeller, List<SeafarerOffer> pOffers )
	{
		seller = pSeller;
		offers = pOffers;
	}

	/// <summary>
	/// Caps out total number of offers to max
	/// </summary>
	public void capOffers( int max )
	{
		// Iterating a copy lets offers be removed from the live list during the loop.
		List<SeafarerOffer> tempOffers = new List<SeafarerOffer>( this.offers );
		int totalNonAvailableOffers = 0;
		// This makes sure that we have excatly 3 of sold back offers with available offers being on top.
		foreach( SeafarerOffer so in tempOffers )
		{
			if( so.status != "available" )
			{
				// if its not available, then its either sold or deleted(sold back by seafarer).
				if( this.offers.Count > max )
				{
					// offers exceed max, remove entries that way.
					this.offers.Remove( so );
				}
				else
				{
					totalNonAvailableOffers++;
				}
			}
		}

		// If total non available offers exceeds max possible non available offers (sold back  or bought(3)),
		// Then remove more non available offers.
		if( totalNonAvailableOffers > 3 )
		{
			int offersToRemove = totalNonAvailableOffers - 3;

			// If the surplus equals the whole list nothing is removed here; the truncation below
			// still applies.
			if( offersToRemove != this.offers.Count )
			{
				foreach( SeafarerOffer so in this.offers.ToArray() )
				{
					if( so.status != "available" )
					{
						if( offersToRemove > 0 )
						{
							this.offers.Remove( so );
							offersToRemove--;
						}
						else
						{
							break;
						}
					}
				}
			}
		}

		///Removes trailing offers since we have more offers than count;
		/// Server should return list pre-sorted, with available ones atop.
		if( this.offers.Count > max )
		{
			// Keeps the first max entries, so the server's ordering decides which offers survive.
			this.offers.RemoveRange( max, this.offers.Count - max );
		}
	}
}
