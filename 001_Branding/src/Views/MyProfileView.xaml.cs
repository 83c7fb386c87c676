/*
 * Runs the profile page: each time it appears it awaits the view model's OnLoad, adds a Validate
 * toolbar item bound to SaveCommand, then removes sections the loaded data disables. Tap handlers
 * forward to view model commands.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Branding.ViewModels;
using Branding.Resources;

namespace Branding.Views
{
	

public partial class MyProfileView : ContentPage
{	
	public MyProfileView()
	{
		InitializeComponent ();
	}

	protected async override void OnAppearing()
	{
		base.OnAppearing();

		var viewModel = (MyProfileViewModel)BindingContext;

		await viewModel.OnLoad();

		// OnAppearing runs on every appearance, so this check stops a second Validate item being
		// added.
		if (ToolbarItems.Count == 0)
		{
			ToolbarItems.Add(new ToolbarItem(AppResources.Validate, null, () =>
			{
				((MyProfileViewModel)BindingContext).SaveCommand.Execute(null);
			   
			}, 0, 0));                  
		}

		// These checks run after OnLoad completes, so they see the loaded flags and GCU value.
		if (!viewModel.PhysicalCardNumberIsEnabled)
			tableView.Root.Remove(physicalCardSection);

		if (!viewModel.ShowPasswordChange)
			tableView.Root.Remove(changePasswordTableSection);

		if (string.IsNullOrEmpty(viewModel.GCU))
			aboutSection.Remove(gcuCell);
	}

	void Handle_Tapped(object sender, System.EventArgs e)
	{
		((MyProfileViewModel)BindingContext).ChangePasswordCommand.Execute(null);
	}

	void Handle_Hobbies_Tapped(object sender, System.EventArgs e)
	{
		((MyProfileViewModel)BindingContext).ShowHobbiesCommand.Execute(null);
	}

	void Disconnect_Tapped(object sender, System.EventArgs e)
	{
		((MyProfileViewModel)BindingContext).DisconnectCommand.Execute(null);
	}

	void ShowGCU_Tapped(object sender, System.EventArgs e)
	{
        ((MyProfileViewModel)BindingContext).ShowGCUCommand.Execute(null);
    }
}
}
