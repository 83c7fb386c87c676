using System;
using Branding.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.MarkupExtensions
{
    /// <summary>The app's text for Key; a key with no text shows as itself.</summary>
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Key == null ? "" : AppResources.ResourceManager.GetString(Key, AppResources.Culture) ?? Key;
        }
    }

    /// <summary>Whether the feature switch Key is on.</summary>
    [ContentProperty(nameof(Key))]
    public class FeatureFlippingExtension : IMarkupExtension
    {
        public string Key { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return App.Instance.CheckIfFeatureIsAllowed(Key);
        }
    }
}
