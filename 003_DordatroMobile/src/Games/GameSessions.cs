/*
 * Defines the session model read from the games endpoints: an abstract GameSession with its Mode,
 * which pairs a loyalty-unit bet with an offer prize and a winner count, and TombolaSession as its
 * only concrete form.
 */
using System;
using System.Collections.Generic;

namespace Dordatro.Mobile.Games
{
    public abstract class GameSession
    {
        public string Id { get; set; }
        public string GameId { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string ImageUri { get; set; }
        public string Description { get; set; }
        public string Terms { get; set; }
        public string TosUrl { get; set; }
        public DateTime DrawDate { get; set; }

        public Mode Mode { get; set; }

        public IEnumerable<PersonBase> Winners { get; set; }
    }

    public class Mode
    {
        public LoyaltyUnitsBet Bet { get; set; }
        public LoyaltyOfferPrize Prize { get; set; }
        public int WinnersCount { get; set; }
    }

    public abstract class BetBase
    {
    }

    public class LoyaltyUnitsBet : BetBase
    {
        public int Units { get; set; }
        public Loyalty.LoyaltyUnitType UnitType { get; set; }

        /// <summary>
        /// Shows the amount alone, so a bet of 50 units renders "50" whatever its UnitType.
        /// </summary>
        public override string ToString()
        {
            return Units.ToString();
        }
    }

    /// <summary>
    /// Adds no members; the service deserializes every session list into this type.
    /// </summary>
    public class TombolaSession : GameSession
    {
    }
}
