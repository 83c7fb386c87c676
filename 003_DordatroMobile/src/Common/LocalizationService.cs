using System.Globalization;
using System.Resources;

namespace Dordatro.Mobile.Common
{
    /// <summary>
    /// Texts shared by the apps built on this library, in the current UI culture; a key with no
    /// text comes back as itself.
    /// </summary>
    public static class LocalizationService
    {
        private static readonly ResourceManager resources = new ResourceManager("Dordatro.Mobile.Common.GlobalResources", typeof(LocalizationService).Assembly);

        public static string Localize(string key)
        {
            return resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
