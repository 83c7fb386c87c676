/*
 * Microsoft sign-up data; the constructor sets only the provider name, leaving Token unchecked and
 * possibly null.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class MicrosoftSignUpInformation : SignUpInformationBase<string>
    {
        public MicrosoftSignUpInformation()
        {
            AuthenticationProviderName = AuthenticationProviderName.Microsoft;
        }

        public string Token { get; set; }
    }
}
