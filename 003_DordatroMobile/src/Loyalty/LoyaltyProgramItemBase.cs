using System;

namespace Dordatro.Mobile.Loyalty
{
    /// <summary>
    /// What offers, vouchers, rules and immediate benefits share. EndDate is null when the item
    /// has no end of validity.
    /// </summary>
    public abstract class LoyaltyProgramItemBase
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public string ImageUri { get; set; }

        public DateTime? EndDate { get; set; }
    }

    public class Voucher : LoyaltyProgramItemBase
    {
        public string Code { get; set; }

        public VoucherStatus Status { get; set; }
    }

    public class Rule : LoyaltyProgramItemBase
    {
        public string Terms { get; set; }
    }

    public class ImmediateBenefit : LoyaltyProgramItemBase
    {
    }

    public class LoyaltyProgram
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public LoyaltyUnitType UnitType { get; set; }
    }
}
