/*
 * Obtains and caches an OAuth2 bearer token by posting form-encoded requests to a single token
 * endpoint. GetAuthentiticationToken tries three sources in order: first the cached token while it
 * is unexpired, then the refresh_token grant when a refresh token is held, then the
 * client_credentials grant. Each successful response rewrites the shared _token, _expireAt and
 * _refreshToken fields, which later calls read. Disconnect clears those fields, so the next call
 * starts a fresh grant. Failed responses become OAuth2AuthenticationException carrying the
 * server's error and description.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dordatro.Mobile
{
    public class OAuth2AuthenticationProvider : IAuthenticationProvider
    {
        /// <summary>
        /// One client is kept for the provider's lifetime and reused by both the client_credentials
        /// and refresh_token requests.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();
        protected readonly string _clientId;
        protected readonly string _clientSecret;
        protected readonly string _url;
        /// <summary>
        /// _token, _refreshToken and _expireAt form the cache shared with subclasses, and each
        /// successful token response rewrites all three together.
        /// </summary>
        protected string _token;
        protected string _refreshToken;
        protected DateTimeOffset _expireAt;

        /// <summary>
        /// Null and empty values are both rejected with ArgumentNullException. Without a refresh
        /// token, the first token call uses the client_credentials grant.
        /// </summary>
        public OAuth2AuthenticationProvider(string url, string clientId, string clientSecret)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (String.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException("clientId");
            }
            if (string.IsNullOrEmpty(clientSecret))
            {
                throw new ArgumentNullException("clientSecret");
            }

            _url = url;
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        /// <summary>
        /// Seeds the refresh token so the first GetAuthentiticationToken call goes straight to the
        /// refresh_token grant, since _token is still null and the cache is skipped.
        /// </summary>
        public OAuth2AuthenticationProvider(string url, string clientId, string clientSecret, string refreshToken)
        {
            if (String.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }
            if (String.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException("clientId");
            }
            if (string.IsNullOrEmpty(clientSecret))
            {
                throw new ArgumentNullException("clientSecret");
            }
            if (string.IsNullOrEmpty(refreshToken))
            {
                throw new ArgumentNullException("refreshToken");
            }

            _url = url;
            _clientId = clientId;
            _clientSecret = clientSecret;
            _refreshToken = refreshToken;
        }

        /// <summary>
        /// Returns the refresh token from the latest response, which can differ from the one passed
        /// to the constructor because each refresh replaces it.
        /// </summary>
        public string RefreshToken
        {
            get
            {
                return _refreshToken;
            }
        }

        public virtual async Task<string> GetAuthentiticationToken()
        {
            // The cached token is reused only while it is non-empty and the time is before
            // _expireAt; the default _expireAt never matters because _token starts null.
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
            requestObject.Add("grant_type", "client_credentials");

            var response = await this.httpClient.PostAsync(_url, new FormUrlEncodedContent(requestObject)).ConfigureAwait(continueOnCapturedContext: false);
            var resultAsJson = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);

            if (!response.IsSuccessStatusCode)
            {
                // The error body is read as JSON, so a non-JSON reply fails here instead of raising
                // OAuth2AuthenticationException; an empty body raises it without details.
                var error = JsonConvert.DeserializeObject<OAuthResponse>(resultAsJson);
                throw new OAuth2AuthenticationException { Error = error?.Error, Error_Description = error?.ErrorDescription };
            }

            // With Expires_In 3600 the token is reused for 3595 seconds; with Expires_In 0,
            // _expireAt is already 5 seconds past, so every call requests a new token.
            var token = JsonConvert.DeserializeObject<OAuthToken>(resultAsJson);
            _token = token.Access_Token;
            // Subtract 5 secs to compensate the time required by the network to transfer the data and process it.
            _expireAt = DateTimeOffset.UtcNow.AddSeconds(token.Expires_In - 5);
            // If the response carries no refresh token this stores null, so after expiry the next
            // call repeats the client_credentials grant instead of refreshing.
            _refreshToken = token.Refresh_Token;
            return _token;
        }

        /// <summary>
        /// Clears the cache and backdates _expireAt by an hour, so the next
        /// GetAuthentiticationToken call can neither reuse a token nor refresh and falls back to
        /// the full grant.
        /// </summary>
        public Task Disconnect()
        {
            _refreshToken = String.Empty;
            _token = String.Empty;
            _expireAt = DateTimeOffset.UtcNow.AddHours(-1);
            return Task.FromResult<object>(null);
        }
        
        /// <summary>
        /// GetAuthentiticationToken checks for a refresh token before calling this, but any other
        /// caller without one gets InvalidOperationException.
        /// </summary>
        protected virtual async Task<string> GetAuthentiticationTokenFromRefreshToken()
        {
            if (String.IsNullOrEmpty(this._refreshToken))
            {
                throw new InvalidOperationException("The refresh token hasn't been setted");
            }

            Dictionary<string, string> requestObject = new Dictionary<string, string>();
            requestObject.Add("client_id", _clientId);
            requestObject.Add("client_secret", _clientSecret);
            requestObject.Add("grant_type", "refresh_token");
            requestObject.Add("refresh_token", this._refreshToken);

            var response = await this.httpClient.PostAsync(_url, new FormUrlEncodedContent(requestObject)).ConfigureAwait(continueOnCapturedContext: false);
            var resultAsJson = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);

            if (!response.IsSuccessStatusCode)
            {
                // Error handling and the cache update below match GetAuthentiticationToken, so the
                // refresh token in the response replaces the one just sent.
                var error = JsonConvert.DeserializeObject<OAuthResponse>(resultAsJson);
                throw new OAuth2AuthenticationException { Error = error?.Error, Error_Description = error?.ErrorDescription };
            }

            var token = JsonConvert.DeserializeObject<OAuthToken>(resultAsJson);
            _token = token.Access_Token;
            // Subtract 5 secs to compensate the time required by the network to transfer the data and process it.
            _expireAt = DateTimeOffset.UtcNow.AddSeconds(token.Expires_In - 5);
            _refreshToken = token.Refresh_Token;
            return _token;
        }

        /// <summary>
        /// Mapped from the token endpoint's JSON by property name; Expires_In is a count of
        /// seconds, as the AddSeconds calls use it.
        /// </summary>
        protected class OAuthToken
        {
            public string Access_Token { get; set;}

            public int Expires_In { get; set; }

            public string Refresh_Token { get; set; }
        }
    }
}
