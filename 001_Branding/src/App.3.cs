using System.Net.Http;
using Xamarin.Forms;
using Dordatro.Mobile;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Branding.Controls;
using Branding.Services.ApiClient;
using Branding.Services.Crashes;
using Branding.Services.DataProvider;
using Branding.Services.LinkOpener;
using Branding.Services.Analytics;
using Branding.Services.PageNavigation;
using Branding.Services.Images;
using Microsoft.AppCenter;

namespace Branding
{
	public partial class App : Application
	{
		public App ()
		{
			InitializeComponent ();

			// Lazy singletons are built on first request, so one HttpClient is shared by every
			// user of the API client.
			Locator.CurrentMutable.RegisterLazySingleton (() => new HttpApiClient (new HttpClient (), new VermeerCrypto ()), typeof (IHttpApiClient));
			Locator.CurrentMutable.RegisterLazySingleton (() => new CrashManager (), typeof (ICrashManager));
			// The data provider resolves the API client when it is first built, so the client must
			// stay registered under IHttpApiClient.
			Locator.CurrentMutable.RegisterLazySingleton (() => new DataProvider ((IHttpApiClient)Locator.Current.GetService (typeof (IHttpApiClient))), typeof (IDataProvider));
			Locator.CurrentMutable.RegisterLazySingleton (() => new PageNavigationService (), typeof (IPageNavigationService));
            Locator.CurrentMutable.RegisterLazySingleton(() => new AnalyticsManager(), typeof(IAnalyticsManager));
            Locator.CurrentMutable.RegisterLazySingleton(() => new LinkOpener(), typeof(ILinkOpener));
            Locator.CurrentMutable.RegisterLazySingleton(() => new ImageProvider(), typeof(IImageProvider));
            Locator.CurrentMutable.RegisterInstance<IUserDialogs>(UserDialogs.Instance);

		    // The main page is created after registration, so it can resolve any of the services
		    // above.
		    MainPage = new NavigationPage(new MainPage.MainPage());
		}

		protected override void OnStart ()
		{
			// Crash and usage reporting start only once the app starts, after every service is
			// already registered in the constructor.
			AppCenter.Start(Constants.APP_CENTER_ANDROID, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
		}

		protected override void OnSleep ()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume ()
		{
			// Handle when your app resumes
		}

		internal ViewCell CreateItemCardCell ()
		{
			var grid = new Grid {
				RowSpacing = 0,
				Margin = Device.RuntimePlatform == Device.iOS ? new Thickness (-20, -20, -20, 24) : new Thickness (-20, -20, -20, -20)
			};
			grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (200) });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			// The picture asks for 214 units in a 200-unit row, so it spills into the row below.
			var image = new RoundedImage {
				Aspect = Aspect.AspectFill,
				HeightRequest = 214
			};
			image.SetBinding (Image.SourceProperty, "Item.ImageUri");
			image.SetValue (RoundedImage.BorderRadiusProperty, 10f);
			grid.Children.Add (image);

			// The 20-unit white box is aligned to the bottom of the first row and covers the
			// picture's lower edge there.
			var shape = new ShapeView {
				VerticalOptions = LayoutOptions.End,
				HeightRequest = 20
			};
			shape.SetValue (ShapeView.ShapeTypeProperty, ShapeType.Box);
			shape.SetValue (BoxView.ColorProperty, Color.White);
			grid.Children.Add (shape);

			var titleLabel = new Label {
				Margin = new Thickness (18, -6, 18, 12),
				Style = (Style)Resources ["LargeMediumLabel"],
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow (titleLabel, 1);
			titleLabel.SetBinding (Label.TextProperty, "Item.Label");
			grid.Children.Add (titleLabel);

			var descriptionLabel = new MultiLineLabel {
				Style = (Style)Resources ["NormalLabel"],
				Margin = new Thickness (18, 0, 18, 24),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetRow (descriptionLabel, 2);
			descriptionLabel.SetBinding (Label.TextProperty, "Item.Description");
			// The description is cut to four lines with a trailing ellipsis.
			descriptionLabel.SetValue (MultiLineLabel.LinesProperty, 4f);
			grid.Children.Add (descriptionLabel);

			var frame = new CustomFrame {
				Margin = new Thickness (20, 12, 20, 12),
				BackgroundColor = Color.White,
				CornerRadius = 10f,
				Content = grid
			};

			var cell = new ViewCell {
				View = frame
			};
			return cell;
		}
	}
}
