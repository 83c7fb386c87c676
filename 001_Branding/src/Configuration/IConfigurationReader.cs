/*
 * Contract for an object that synchronously returns a BrandingConfiguration when asked.
 */
namespace Branding.Configuration
{
    public interface IConfigurationReader
    {
        BrandingConfiguration ReadConfiguration();
    }
}
