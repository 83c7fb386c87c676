/*
 * Page code-behind that builds its XAML layout and, each time the page appears, awaits its view
 * model's load.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Branding.Controls;
using Branding.ViewModels;
using Dordatro.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding.Views
{
	public partial class ScanPhysicalCardView
	{
		public ScanPhysicalCardView ()
		{
			InitializeComponent ();
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // BindingContext must already be a ScanPhysicalCardViewModel when the page appears, or
            // this cast throws.
            await ((ScanPhysicalCardViewModel)BindingContext).OnLoad();
        }
    }
}
