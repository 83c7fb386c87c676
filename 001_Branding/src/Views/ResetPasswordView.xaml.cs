/*
 * Page code that, each time it appears, hands its usernameValidator to the bound
 * ResetPasswordViewModel.
 */
using Branding.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordView : ContentPage
    {
        public ResetPasswordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast throws if BindingContext is null or not a ResetPasswordViewModel.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            ((ResetPasswordViewModel)BindingContext).UsernameValidator = usernameValidator;
        }
    }
}
