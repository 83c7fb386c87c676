/*
 * Xamarin.Forms page whose content and layout come entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Branding.Views
{
    public partial class AdvantageView : ContentPage
    {
        public AdvantageView()
        {
            // Loads the XAML-defined controls; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
