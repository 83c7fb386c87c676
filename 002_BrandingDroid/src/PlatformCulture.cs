/*
 * Normalizes a culture name to dash form and splits it into language and locale codes, all fixed
 * once construction ends.
 */
using System;

namespace Branding.Droid
{
    /// <summary>A platform's culture name ("fr-FR" or "fr_FR") split into its language and locale codes.</summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));

            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            // A dash at index 0 does not count, so "-FR" becomes the whole language code with an
            // empty locale. Only the first two parts are kept: "zh_Hans_CN" gives "zh" and "Hans".
            if (dashIndex > 0)
            {
                var parts = PlatformString.Split('-');
                LanguageCode = parts[0];
                LocaleCode = parts[1];
            }
            else
            {
                LanguageCode = PlatformString;
                LocaleCode = "";
            }
        }

        public string PlatformString { get; }

        public string LanguageCode { get; }

        public string LocaleCode { get; }

        public override string ToString() => PlatformString;
    }
}
