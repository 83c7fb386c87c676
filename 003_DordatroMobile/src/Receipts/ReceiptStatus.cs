/*
 * Receipt states numbered from None = 0 upward, so UnReadable is 18; adding a member mid-list
 * renumbers those after it.
 */
namespace Dordatro.Mobile.Receipts
{
    public enum ReceiptStatus
    {
        None = 0,
        Analyzing,
        Validating,
        Completed,
        Failed,
        Rejected,
        OcrRejected,
        InvalidDate,
        Duplicated,
        NotHandledYet,
        Validated,
        Unattached,
        NotImage,
        ToBeValidated,
        UnknownStore,
        EligibleProductNotFound,
        IncorrectAmount,
        UsedUpGain,
        UnReadable
    }
}
