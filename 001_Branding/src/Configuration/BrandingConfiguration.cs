/*
 * Holds settings for one brand as plain mutable properties: app identity, client credentials,
 * server address, URL scheme, colours and a Facebook place, plus two nested groups for feature
 * switches and Yammer settings. The constructor creates both nested groups, so a new instance
 * never has them null unless a caller assigns null later.
 */
namespace Branding.Configuration
{
    public class BrandingConfiguration
    {
        public BrandingConfiguration()
        {
            YammerConfiguration = new YammerConfiguration();
            FeatureFlags = new FeatureFlags();
            // Production is the default, so a non-production setup must clear this explicitly.
            IsProd = true;
        }

        public bool IsProd { get; set; }

        public string ApplicationName { get; set; }
        
        public string ClientId { get; set; }
        
        public string ClientSecret { get; set; }
        
        public string Brand { get; set; }

        /// <summary>The back end's address; when set, every service is sent there.</summary>
        public string ServerUrl { get; set; }

        public string UrlScheme { get; set; }

        public string MobileCenterKey { get; set; }

        /// <summary>
        /// Colours are kept as strings and nothing here parses or checks their format.
        /// </summary>
        public string PrimaryColor { get; set; }

        public string PrimaryColorText { get; set; }

        public string AccentColor { get; set; }

        public string FacebookPlaceId { get; set; }

        public FeatureFlags FeatureFlags { get; set; }

        public YammerConfiguration YammerConfiguration { get; set; }
    }

    public class FeatureFlags
    {
        /// <summary>
        /// Facebook and Veldetix sign-in start enabled. Microsoft sign-in and Yammer publishing stay
        /// off until set.
        /// </summary>
        public FeatureFlags()
        {
            IsFacebookLoginEnabled = true;
            IsVeldetixLoginEnabled = true;
        }

        public bool IsFacebookLoginEnabled { get; set; }

        public bool IsMicrosoftLoginEnabled { get; set; }

        public bool IsYammerPublishingEnabled { get; set; }

        public bool IsVeldetixLoginEnabled { get; set; }
    }

    /// <summary>
    /// Yammer settings have no constructor defaults, so each string stays null until assigned.
    /// </summary>
    public class YammerConfiguration
    {
        public string ClientId { get; set; }
        
        public string GroupId { get; set; }

        public string RepliedToId { get; set; }

        public string RedirectURI { get; set; }
    }
}
