/*
 * Loads the branding configuration by reading the embedded resource config.json from this assembly
 * and deserializing it with Json.NET. Every call reads and parses the resource again; nothing is
 * cached.
 */
using System.IO;
using Branding.Configuration;
using Branding.Droid;
using Newtonsoft.Json;
using Xamarin.Forms;

[assembly: Dependency(typeof(ConfigurationReader))]
namespace Branding.Droid
{
    public class ConfigurationReader : IConfigurationReader
    {
        public BrandingConfiguration ReadConfiguration()
        {            
            // The resource name must match the embedded path exactly; otherwise the stream is null
            // and the StreamReader constructor throws.
            using (var stream = typeof(ConfigurationReader).Assembly.GetManifestResourceStream("Branding.Droid.Resources.config.json"))
            {
                var content = string.Empty;
                using (var reader = new StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }

                return JsonConvert.DeserializeObject<BrandingConfiguration>(content);
            }
        }
    }
}
