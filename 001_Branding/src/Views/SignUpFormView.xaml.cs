/*
 * Passes the page's form layout to its view model and runs the model's load and go-back hooks as
 * the page appears and disappears.
 */
using System;
using Branding.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignUpFormView : ContentPage
	{
		private readonly SignUpFormViewModel signUpFormViewModel;

		public SignUpFormView()
		{
			InitializeComponent();
			// Read after InitializeComponent, which applies the XAML that sets the binding
			// context.
			signUpFormViewModel = (SignUpFormViewModel)BindingContext;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Set before OnLoad so loading can use the layout.
			signUpFormViewModel.FormLayout = formLayout;
			await signUpFormViewModel.OnLoad();
		}

		protected override void OnDisappearing()
		{
			signUpFormViewModel.OnGoBack();
			base.OnDisappearing();
		}
	}
}
