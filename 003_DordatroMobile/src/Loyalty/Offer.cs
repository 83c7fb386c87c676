/*
 * Loyalty item carrying a thumbnail link, terms text and an attached converter.
 */
using System;

namespace Dordatro.Mobile.Loyalty
{
	public class Offer : LoyaltyProgramItemBase
	{
		
		public string ThumbnailUri {
			get;
			set;
		}


		public string Terms {
			get;
			set;
		}

		public OfferConverter Converter { get; set; }
		
	}
}
