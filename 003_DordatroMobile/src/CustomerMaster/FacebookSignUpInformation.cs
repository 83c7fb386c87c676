/*
 * Facebook sign-up data: the constructor rejects a null or empty access token and fixes the
 * provider name; the token cannot change afterwards, while ExternalId stays unset until assigned.
 */
using System;

namespace Dordatro.Mobile.CustomerMaster
{
    public class FacebookSignUpInformation : SignUpInformationBase<string>
    {
        public FacebookSignUpInformation(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                throw new ArgumentNullException(nameof(accessToken));
            }

            AuthenticationProviderName = AuthenticationProviderName.Facebook;
            AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }
    }
}
