/*
 * Contract exposing three application or device identifier strings, each through its own method.
 */
namespace Branding.Extensions
{
    public interface IDeviceInformation
    {
        string GetApplicationId();

        string GetDeviceToken();

        string GetApplicationIdentifier();
    }
}
