/*
 * Holds the endpoint addresses and client credentials for the mobile client's back-end services in
 * one shared object. The first read of Instance creates the object with the integration-region
 * addresses, and the same object is returned afterwards. SwitchToProd overwrites all ten addresses
 * with a second fixed set, and UseServer moves each current address onto one caller-given server.
 * Whichever of those two runs last decides what the getters return, so either should run before
 * any request reads an address. OAuthResponse is a separate two-string shape for an error code and
 * its description.
 */
using System;

namespace Dordatro.Mobile
{
    internal class OAuthResponse
    {
        public String Error { get; set; }

        public String ErrorDescription { get; set; }
    }

    public class Configuration
    {
        private static Configuration _instance;

        private string oAuthUrl;

        private string customerMasterUrl;

        private string loyaltyUrl;

        private string mobileUrl;

        private string gamesUrl;

        private string mallShopsUrl;

        private string charityUrl;

        private string receiptsUrl;

        private string contentsUrl;

        private string loyaltyMobileUrl;

        #region INTEG
        /// <summary>
        /// Private, so the only way to get an instance is through Instance; it fills all ten
        /// address fields so no getter returns null.
        /// </summary>
        private Configuration()
        {
            this.oAuthUrl = "https://intg-oauth.msgplatform.example/token";

            this.customerMasterUrl = "https://intg-api.marketingapi.example/customermaster/v1";

            this.loyaltyUrl = "https://intg-api.marketingapi.example/loyalty/v1";

            this.mobileUrl = "https://intg-mobile.msgplatform.example/rest";

            this.gamesUrl = "https://intg-api.marketingapi.example/games/v1";

            this.mallShopsUrl = "https://intg-api.marketingapi.example/mallshops/v1";

            this.charityUrl = "https://intg-api.marketingapi.example/donation/v1";

            this.receiptsUrl = "https://intg-api.marketingapi.example/receipts/v1";

            this.contentsUrl = "https://intg-content.msgplatform.example/content/rest";

            this.loyaltyMobileUrl = "https://intg-loyaltymobile.marketingapi.example";
        }

        public static Configuration Instance
        {
            get
            {
                // Lazy creation: the constructor runs on the first read only, so later changes
                // made through SwitchToProd, UseServer or the credential setters are seen by every
                // caller that reads Instance.
                if (_instance == null)
                {
                    _instance = new Configuration();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The URL properties are read-only. Only the constructor, SwitchToProd and UseServer change
        /// them.
        /// </summary>
        public string OAuthUrl
        {
            get
            {
                return oAuthUrl;
            }
        }

        public string CustomerMasterUrl
        {
            get
            {
                return customerMasterUrl;
            }
        }

        public string LoyaltyUrl
        {
            get
            {
                return loyaltyUrl;
            }
        }

        public string MobileUrl
        {
            get
            {
                return mobileUrl;
            }
        }

        public string GamesUrl
        {
            get
            {
                return gamesUrl;
            }
        }

        public string MallShopsUrl
        {
            get
            {
                return mallShopsUrl;
            }
        }

        public string CharityUrl
        {
            get
            {
                return charityUrl;
            }
        }

        public string ReceiptsUrl
        {
            get
            {
                return receiptsUrl;
            }
        }

        public string ContentsUrl
        {
            get
            {
                return contentsUrl;
            }
        }

        public string LoyaltyMobileUrl
        {
            get
            {
                return loyaltyMobileUrl;
            }
        }
        #endregion

        /// <summary>
        /// Null until a caller assigns ClientId; nothing here gives it a default.
        /// </summary>
        private String clientId;

        public String ClientSecret
        {
            get
            {
                return clientSecret;
            }
            set
            {
                clientSecret = value;
            }
        }

        public String ClientId
        {
            get
            {
                return clientId;
            }
            set
            {
                clientId = value;
            }
        }

        /// <summary>
        /// Backing field for ClientSecret, likewise null until set.
        /// </summary>
        private String clientSecret;

        /// <summary>
        /// Free-form brand value, null until a caller sets it.
        /// </summary>
        public String Brand { get; set; }

        /// <summary>
        /// Assigns fixed values and does not look at the current ones, so calling it after
        /// UseServer discards the server chosen there.
        /// </summary>
        public void SwitchToProd()
        {
            this.oAuthUrl = "https://oauth.msgplatform.example/token";

            this.loyaltyUrl = "https://api.marketingapi.example/loyalty/v1";

            this.customerMasterUrl = "https://api.marketingapi.example/customermaster/v1";

            this.mobileUrl = "https://mobile.msgplatform.example/rest";

            this.gamesUrl = "https://api.marketingapi.example/games/v1";

            this.mallShopsUrl = "https://api.marketingapi.example/mallshops/v1";

            this.charityUrl = "https://api.marketingapi.example/donation/v1";

            this.receiptsUrl = "https://api.marketingapi.example/receipts/v1";

            this.contentsUrl = "https://content.msgplatform.example/content/rest";

            this.loyaltyMobileUrl = "https://loyaltymobile.marketingapi.example";
        }

        /// <summary>
        /// Sends every service to one server: each address keeps its own path on serverUrl. Like
        /// SwitchToProd, call it before any request is built.
        /// </summary>
        public void UseServer(string serverUrl)
        {
            // Keeps only the path of the current address, dropping its scheme, host, port and
            // query. For example, with serverUrl ending in "/" and a current path of
            // "/loyalty/v1", the trailing slash is trimmed and the result is serverUrl plus
            // "/loyalty/v1". An address whose path is just "/" becomes serverUrl without its
            // trailing slash. A null serverUrl throws at the first call below. Because each result
            // is again absolute, a second UseServer call rebases the same paths.
            Func<string, string> onServer = url => serverUrl.TrimEnd('/') + new Uri(url).AbsolutePath.TrimEnd('/');
            this.oAuthUrl = onServer(oAuthUrl);
            this.customerMasterUrl = onServer(customerMasterUrl);
            this.loyaltyUrl = onServer(loyaltyUrl);
            this.mobileUrl = onServer(mobileUrl);
            this.gamesUrl = onServer(gamesUrl);
            this.mallShopsUrl = onServer(mallShopsUrl);
            this.charityUrl = onServer(charityUrl);
            this.receiptsUrl = onServer(receiptsUrl);
            this.contentsUrl = onServer(contentsUrl);
            this.loyaltyMobileUrl = onServer(loyaltyMobileUrl);
        }
    }
}
