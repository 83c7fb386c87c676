/*
 * A Xamarin.Forms page that appends the supplied email, after a space, to the label text set in
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class ResetPasswordSuccessView : ContentPage
        {
                public ResetPasswordSuccessView(string email)
                {
                        InitializeComponent();

                        // This must follow InitializeComponent, which creates emailLabel.
                        emailLabel.Text += " " + email;
                }
        }
}
