/*
 * Result of a password reset: an acknowledgement flag and an email string.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class ResetPasswordResult
    {
        public bool Ackknowledge { get; set; }

        public string Email { get; set; }
    }
}
