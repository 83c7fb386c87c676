/*
 * Loyalty enums for unit kind, transaction kind and voucher status; none sets explicit values, so
 * members are numbered from 0 in order, and inserting one shifts the numbers after it.
 */
namespace Dordatro.Mobile.Loyalty
{
    public enum LoyaltyUnitType
    {
        Points,
        Money
    }

    public enum LoyaltyTransactionType
    {
        EarnRule,
        OfferRule,
        OfferUse,
        PurseUse,
        ImmediateBenefitUse,
        PointsExpiration,
        UnitsSpending,
        VoucherGift,
        CharityDonation,
        GameRegistration,
        BonusPurchase,
        Free
    }

    public enum VoucherStatus
    {
        Usable,
        AlreadyUsed,
        Expired,
        NotYetUsable,
        Available,
        Claimed,
        Created,
        Activated,
        Redeemed,
        Used
    }
}
