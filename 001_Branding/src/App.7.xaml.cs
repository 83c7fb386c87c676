/*
 * Builds a data template for badges that show each item's Label and change color and text style
 * with its IsSelected flag, using converters and the primary color from the application's
 * resources.
 */
using Branding.Controls;
using Xamarin.Forms;

namespace Branding
{
    public partial class App : Application
    {
        #region Methods

        private DataTemplate CreateBadgeTemplate()
        {
            return new DataTemplate(() =>
            {
                var badge = new Badge();
                badge.SetBinding(Badge.TextProperty, "Label");
                badge.HeightRequest = 24;
                // The converters and the primary color are looked up in Resources each time the
                // template creates a badge, so these keys must exist by then.
                badge.SetBinding(Badge.ColorProperty, new Binding("IsSelected",
                    converter: (IValueConverter)Resources["BoolToColorConverter"],
                    converterParameter: Resources["PrimaryColor"]));
                badge.SetBinding(Badge.TextStyleProperty, new Binding("IsSelected",
                    converter: (IValueConverter)Resources["BoolToTextStyleConverter"],
                    converterParameter: "BlackLabel:WhiteLabel"));
                return badge;
            });
        }

        #endregion
    }
}
