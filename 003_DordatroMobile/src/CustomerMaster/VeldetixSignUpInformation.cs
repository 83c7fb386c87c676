/*
 * Veldetix sign-up data; unlike the other providers, ExternalId is created at construction, so it
 * is non-null from the start.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class VeldetixSignUpInformation : SignUpInformationBase<VeldetixExternalIdProvider>
    {
        public VeldetixSignUpInformation()
        {
            AuthenticationProviderName = AuthenticationProviderName.Veldetix;
            ExternalId = new VeldetixExternalIdProvider();
        }
    }
}
