/*
 * Adds a username and password token grant to the OAuth2 provider and keeps the base class's order
 * of cached token, then refresh, then full grant. Only the last step differs: it posts the custom
 * grant with the username and password through a new HttpClient that is disposed after each
 * request. Successful responses update the same protected cache fields the base class reads. A
 * provider built from a refresh token alone has no username or password, so it depends on the
 * refresh path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dordatro.Mobile
{
    /// <summary>
    /// Gets a token for a single user with the custom veldetix_finaluser grant rather than
    /// client_credentials.
    /// </summary>
    public class OAuth2UsernamePasswordAuthenticationProvider : OAuth2AuthenticationProvider
    {
        private const string VeldetixFinalUser = "veldetix_finaluser";

        private readonly string username;
        private readonly string password;

        /// <summary>
        /// Both credentials must be non-empty; the base constructor has already checked url,
        /// clientId and clientSecret.
        /// </summary>
        public OAuth2UsernamePasswordAuthenticationProvider(
            string url,
            string clientId,
            string clientSecret,
            string username, 
            string password) : base(url, clientId, clientSecret)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }
            if (String.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password");
            }

            this.username = username;
            this.password = password;
        }

        /// <summary>
        /// Leaves username and password null, so tokens come from the refresh_token grant inherited
        /// from the base class.
        /// </summary>
        public OAuth2UsernamePasswordAuthenticationProvider(
            string url,
            string clientId,
            string clientSecret,
            string refreshToken) : base(url, clientId, clientSecret, refreshToken)
        {
        }

        public override async Task<string> GetAuthentiticationToken()
        {
            // Uses the same cache and refresh checks as the base method, so the override only
            // replaces the grant used when neither of them applies.
            if (!String.IsNullOrEmpty(_token) && DateTimeOffset.UtcNow < _expireAt)
            {
                return _token;
            }

            // Check if refresh token is setted
            if (!String.IsNullOrEmpty(this._refreshToken))
            {
                return await this.GetAuthentiticationTokenFromRefreshToken().ConfigureAwait(continueOnCapturedContext: false);
            }

            Dictionary<string, string> requestObject = new Dictionary<string, string>();
            requestObject.Add("client_id", _clientId);
            requestObject.Add("client_secret", _clientSecret);
            requestObject.Add("grant_type", VeldetixFinalUser);
            requestObject.Add("username", this.username);
            requestObject.Add("password", this.password);

            // A separate client is created here and disposed when the using block ends, unlike the
            // base class's shared client, which still serves refreshes.
            using (HttpClient authenticationClient = new HttpClient())
            {
                HttpResponseMessage response = await authenticationClient.PostAsync(_url, new FormUrlEncodedContent(requestObject)).ConfigureAwait(continueOnCapturedContext: false);
                if (!response.IsSuccessStatusCode)
                {
                    // On failure the body is parsed as OAuthResponse before throwing, which
                    // matches the base class's error path.
                    string errorResult = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    var error = JsonConvert.DeserializeObject<OAuthResponse>(errorResult);
                    throw new OAuth2AuthenticationException { Error = error?.Error, Error_Description = error?.ErrorDescription };
                }
                string resultAsJson = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                var token = JsonConvert.DeserializeObject<OAuthToken>(resultAsJson);
                _token = token.Access_Token;
                // Subtract 5 secs to compensate the time required by the network to transfer the data and process it.
                _expireAt = DateTimeOffset.UtcNow.AddSeconds(token.Expires_In - 5);
                // The refresh token from this response is what later calls use once the access
                // token expires.
                _refreshToken = token.Refresh_Token;
                return _token;
            }
        }
    }
}
