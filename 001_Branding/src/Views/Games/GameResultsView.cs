/*
 * A segmented page that builds its XAML-declared content and, each time it appears, asks its
 * binding context to load data.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Branding.Controls;
using Branding.ViewModels;
using Branding.ViewModels.Games;

namespace Branding.Views.Games
{
	public partial class GameResultsView : SegmentedControl
	{
		public GameResultsView ()
		{
			InitializeComponent ();
		}

		protected async override void OnAppearing ()
		{
			base.OnAppearing();
			// The binding context must implement ILoadableViewModel or this cast throws;
			// ConfigureAwait(true) resumes on the captured context.
			await ((ILoadableViewModel)this.BindingContext).OnLoad().ConfigureAwait(true);
		}
	}
}
