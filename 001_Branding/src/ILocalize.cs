/*
 * Contract for getting and setting the current culture as a CultureInfo.
 */
using System.Globalization;

namespace Branding
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
