/*
 * Prize and person shapes used by game sessions; LoyaltyOfferPrize is the only concrete prize and
 * PersonBase describes a winner.
 */
namespace Dordatro.Mobile.Games
{
    public abstract class PrizeBase
    {
    }

    public class LoyaltyOfferPrize : PrizeBase
    {
        public string Name { get; set; }
        public string Label { get; set; }

        public string OfferId { get; set; }

        /// <summary>
        /// Returns Label, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
    }

    public class PersonBase
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string ProviderId { get; set; }
    }

    public class Winning
    {
        
    }
}
