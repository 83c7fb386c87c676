/*
 * Gets an OAuth2 access token by exchanging a token from an external sign-in at the token
 * endpoint, and caches it until just before it expires. GetAuthentiticationToken returns the
 * cached token while it is valid, otherwise renews through the base class's refresh-token path,
 * and otherwise posts the client credentials, grant type and external token. It then stores the
 * access token, expiry and refresh token in inherited fields, which later calls read.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
namespace Dordatro.Mobile
{
    public class OAuth2ExternalProvividerAuthenticationProvider : OAuth2AuthenticationProvider
    {
        public const string FacebookFinalUser = "facebook_finaluser";
        public const string MicrosoftFinalUser = "microsoft_finaluser";
        private readonly string grantType;
        private readonly string externalToken;
        public OAuth2ExternalProvividerAuthenticationProvider(string url, string clientId,
            string clientSecret, string grantType, string externalToken) : base (url, clientId, clientSecret)
        {
            if (string.IsNullOrEmpty(grantType))
            {
                throw new ArgumentNullException(nameof(grantType));
            }
            if (string.IsNullOrEmpty(externalToken))
            {
                throw new ArgumentNullException(nameof(externalToken));
            }
            this.grantType = grantType;
            this.externalToken = externalToken;
        }
        public override async Task<string> GetAuthentiticationToken()
        {
            if (!string.IsNullOrEmpty(_token) && DateTimeOffset.UtcNow < _expireAt)
            {
                return _token;
            }
            // Once a refresh token is held, renewal goes through it instead of resending the
            // external token.
            if (!string.IsNullOrEmpty(_refreshToken))
            {
                return await GetAuthentiticationTokenFromRefreshToken().ConfigureAwait(false);
            }
            //
            // Prepare the form variables of the token request.
            //
            var postVariables = new Dictionary<string, string>();
            postVariables.Add("client_id", _clientId);
            postVariables.Add("client_secret", _clientSecret);
            postVariables.Add("grant_type", grantType);
            postVariables.Add("token", externalToken);
            
            using (var httpClient = new HttpClient())
            {
                var response = await httpClient.PostAsync(_url, new FormUrlEncodedContent(postVariables)).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // Deserializing an empty body gives null, hence the null-conditional reads.
                    var authError = JsonConvert.DeserializeObject<OAuthResponse>(content);
                    var ex = new OAuth2AuthenticationException();
                    ex.Error = authError?.Error;
                    ex.Error_Description = authError?.ErrorDescription;
                    throw ex;
                }
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var oauthToken = JsonConvert.DeserializeObject<OAuthToken>(body);
                _token = oauthToken.Access_Token;
                // Subtracting five seconds makes the token count as expired slightly early; for
                // example, an Expires_In of 3600 gives an expiry 3595 seconds from now.
                _expireAt = DateTimeOffset.UtcNow.AddSeconds(oauthToken.Expires_In - 5);
                // If the response has no refresh token, this stores null, and the next renewal
                // posts the external token again.
                _refreshToken = oauthToken.Refresh_Token;
                return _token;
             }
        }
    }
}
