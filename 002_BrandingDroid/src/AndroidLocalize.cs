/*
 * Bridges Android locales to .NET cultures. GetCurrentCultureInfo turns the Android default locale
 * (e.g. "en_US") into a .NET name ("en-US"), remaps codes .NET does not know, and then tries three
 * levels: the full name, the bare language code, and finally "en". SetLocale applies a culture to
 * the calling thread only.
 */
using System.Globalization;
using System.Threading;
using Branding.Droid;
using Java.Util;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidLocalize))]
namespace Branding.Droid
{
    public class AndroidLocalize : ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var androidLocale = Locale.Default;
            // Android joins the parts of a locale with underscores, while .NET culture names use
            // hyphens.
            var netLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            CultureInfo ci = null;
            // If the full name is unknown, the language code PlatformCulture extracts is tried
            // next. If that also fails, English is used, so a CultureInfo is always returned.
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    var fallback = ToDotnetFallbackLanguage(new PlatformCulture(netLanguage));
                    ci = new CultureInfo(fallback);
                }
                catch (CultureNotFoundException)
                {
                    ci = new CultureInfo("en");
                }
            }

            return ci;
        }

        private string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;

            // Remaps Android names that .NET does not accept, e.g. "in-ID" becomes "id-ID" and all
            // three Malay variants become plain "ms". Any other name passes through unchanged.
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";
                    break;
            }

            return netLanguage;
        }

        private string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode;

            // Only "gsw" is remapped, to "de-CH"; any other language code is returned as is.
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";
                    break;
            }

            return netLanguage;
        }
    }
}
