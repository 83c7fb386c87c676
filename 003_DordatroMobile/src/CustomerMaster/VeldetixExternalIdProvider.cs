/*
 * A plain login-and-password pair with no checks.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class VeldetixExternalIdProvider
    {
        public string Login { get; set; }

        public string Password { get; set; }
    }
}
