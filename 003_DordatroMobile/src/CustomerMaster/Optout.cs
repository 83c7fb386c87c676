/*
 * Records an opt-out of one contact means on one medium, with a reason.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    /// <summary>
    /// Values are powers of two, so they can be OR-combined, e.g. Sms | Email gives 3.
    /// </summary>
    public enum Media
    {
        Sms = 1,
        Email = 2,
        Voice = 4,
        Voicemail = 8
    }

    public enum OptoutReason
    {
        Contact = 1,
        User = 2,
        Hardbounced = 4,
        Spam = 8,
        Optin = 101
    }

    public class Optout
    {
        public string MeanOfContact { get; set; }
        public Media Media { get; set; }
        public OptoutReason Reason { get; set; }
    }
}
