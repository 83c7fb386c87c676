/*
 * Maps each authentication provider to the grant-type string it stands for; GetGrantType is an
 * extension method, so callers write provider.GetGrantType().
 */
using System;

namespace Dordatro.Mobile.CustomerMaster
{
    public enum AuthenticationProviderName
    {
        Veldetix,
        Facebook,
        Microsoft
    }

    public static class AuthenticationProviderHelper
    {
        public static string GetGrantType(this AuthenticationProviderName authenticationProviderName)
        {
            switch (authenticationProviderName)
            {
                case AuthenticationProviderName.Veldetix:
                    return "veldetix_finaluser";
                case AuthenticationProviderName.Facebook:
                    return "facebook_finaluser";
                case AuthenticationProviderName.Microsoft:
                    return "microsoft_finaluser";
                // Reached only by a value outside the three named members, such as
                // (AuthenticationProviderName)3.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
