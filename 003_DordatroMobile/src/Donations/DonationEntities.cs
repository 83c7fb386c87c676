/*
 * Plain data shapes for charities and their donation options: a Charity lists its DonationModes,
 * each pairing a Donation amount in a LoyaltyUnitType with an Endowment.
 */
using System.Collections.Generic;
using Dordatro.Mobile.Loyalty;

namespace Dordatro.Mobile.Donations
{
    public class Charity
    {
		public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageUri { get; set; }

        public string WebSiteUri { get; set; }

        /// <summary>
        /// Null unless assigned, like every auto-property here.
        /// </summary>
        public IEnumerable<DonationMode> DonationModes { get; set; }

        public double MyTotalEndowment { get; set; }
    }

    public class DonationMode
    {
        public string Id { get; set; }

        public double Donation { get; set; }

        public LoyaltyUnitType Unit { get; set; }

        public double Endowment { get; set; }
    }
}
