/*
 * Sign-up page code-behind that sets up the username keyboard, then on each appearance passes its
 * validator controls to the bound view model and awaits its load.
 */
using System;
using BrandingViewModels = Branding.ViewModels;
using Xamarin.Forms;
using Branding.ViewModels;

namespace Branding.Views
{
	public partial class SignUpView : ContentPage
	{
		public SignUpView()
		{
			InitializeComponent();

            // KeyboardFlags.None turns off capitalization, spellcheck and suggestions for the
            // username.
            this.usernameEntry.Keyboard = Keyboard.Create(KeyboardFlags.None);
        }

        async protected override void OnAppearing()
        {
            base.OnAppearing();

            // BindingContext must already be a SignUpViewModel; the validators are assigned first
            // so they are in place when OnLoad runs.
            var viewModel = this.BindingContext as BrandingViewModels.SignUpViewModel;
            viewModel.UsernameValidator = this.usernameValidator;
            viewModel.PasswordValidator = this.passwordValidator;
            await viewModel.OnLoad();
        }
	}
}
