/*
 * Customer loyalty data: point and money balances as doubles, card numbers and sponsor code as
 * strings, and the sponsor's name in a nested SponsorInformation, which may be null.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class LoyaltyInformation
    {
        public string LoyaltyProgramId { get; set; }

        public double Points { get; set; }

        public double Money { get; set; }

        public string PhysicalCardNumber { get; set; }

        public string VirtualCardNumber { get; set; }

        public string MySponsorCode { get; set; }

        public SponsorInformation Sponsor { get; set; }
    }

    public class SponsorInformation
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
