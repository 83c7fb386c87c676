/*
 * Takes a front-camera photo and shares it either on Yammer or on Facebook, chosen by a feature
 * flag read from configuration. IsPostingSelfie is raised when sharing starts. Each outcome clears
 * it: camera cancel, errors, a cancelled prompt, and the callbacks that fire later. The Yammer
 * route asks for a message and then runs an OAuth sign-in in the WebView property, so the page
 * must set WebView first. The access token is read from the redirect and the photo is posted. The
 * Facebook route passes the stream to IFacebookManager and relies on its success, cancel and error
 * callbacks.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Branding.Configuration;

using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Plugin.Media;
using Plugin.Media.Abstractions;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using Dordatro.Mobile.CustomerMaster;

using Xamarin.Forms;

using Yammer.API;

using IConfigurationReader = Branding.Configuration.IConfigurationReader;
using TaskCanceledException = System.Threading.Tasks.TaskCanceledException;

namespace Branding.ViewModels
{
	public class SelfieViewModel : ViewModelBase
	{
		bool isPostingSelfie;

		public SelfieViewModel()
		{
			TakeSelfieCommand = new RelayCommand(TakeSelfie);	
		}

		public bool IsPostingSelfie
		{
			get
			{
				return isPostingSelfie;	
			}
			set
			{
				Set(ref isPostingSelfie, value);
			}
		}

		public RelayCommand TakeSelfieCommand { get; private set; }

		public WebView WebView { get; set; }

		async void TakeSelfie()
		{
			// Set before anything awaits; each path below must clear it, the catch blocks too.
			IsPostingSelfie = true;

			var configurationReader = DependencyService.Get<IConfigurationReader>();

			Branding.Configuration.BrandingConfiguration configuration = configurationReader.ReadConfiguration();

			var status =
				await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

			try
			{
				await CrossMedia.Current.Initialize();

				var file =
					await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
					{
						DefaultCamera = CameraDevice.Front,
						CompressionQuality = 80,
						SaveToAlbum = true
					});

				using (file)
				{
					// TakePhotoAsync returns null when the user backs out of the camera, so only
					// the flag is cleared. A using block with a null resource skips disposal.
					if (file != null)
					{
						// The flag picks one network per share, never both.
						if (configuration.FeatureFlags.IsYammerPublishingEnabled)
						{
							await PostOnYammer(
								configuration.YammerConfiguration.ClientId,
								configuration.YammerConfiguration.GroupId,
								configuration.YammerConfiguration.RepliedToId,
								configuration.YammerConfiguration.RedirectURI,
								file.GetStream());
						}
						else
						{
							await PostOnFacebook(file.GetStream(), configuration.FacebookPlaceId);
						}
					}
					else
					{
						IsPostingSelfie = false;
					}
				}
			}
			catch (TaskCanceledException exception)
			{
				// A cancellation clears the flag quietly, without the error message shown for
				// other exceptions.
				IsPostingSelfie = false;
			}
			catch (Exception exception)
			{
				IsPostingSelfie = false;
				UserDialogs.Instance.ShowError("Une erreur est survenue lors du partage de votre selfie", 2000);
			}
		}

		async Task PostOnYammer(
			string clientId, 
			string groupId, 
			string replyId, 
			string redirectURI, 
			Stream imageStream)
		{
			PromptResult result =
				await UserDialogs.Instance.PromptAsync(
					"Dites quelque chose à propos de votre selfie !",
					"Selfie", "Partager", "Annuler");

			// A cancelled prompt clears IsPostingSelfie with nothing to post.
			if (result.Ok)
			{
				string message = result.Value;

				try
				{
					OAuthClientInfo oauthClientInfo =
						new OAuthClientInfo(clientId, new Uri(redirectURI));

					// The handler removes itself once it has posted, so a later share does not
					// fire it again.
					EventHandler<WebNavigatingEventArgs> onNavigating = null;
					onNavigating = async (sender, e) =>
					{
						// Matches the redirect as a case-insensitive prefix, so query or fragment
						// parts after the redirect address still match.
						if (e.Url.StartsWith(redirectURI, StringComparison.OrdinalIgnoreCase))
						{
							WebView.Navigating -= onNavigating;
							// The token is the text after the first '=' in the fragment. For
							// example, "#access_token=abc" splits into "#access_token" and "abc",
							// and index 1 gives "abc".
							var accessToken =
								new Uri(e.Url)
									.Fragment.Split('=')[1];

							WebView.IsVisible = false;
							var yammerPublisher = new Core.YammerPublisher(accessToken);

							// The hashtag is appended on a new line after the user's text.
							await yammerPublisher.PostMessage(message + Environment.NewLine + "#gamechangers", groupId, replyId, imageStream);

							IsPostingSelfie = false;

							UserDialogs.Instance.ShowSuccess("Votre selfie a été partagé !", 2000);
						}
					};
					// The handler is attached before Source is set, so the first redirect cannot
					// be missed.
					WebView.Navigating += onNavigating;

					WebView.Source =
						new UrlWebViewSource
						{
							Url = oauthClientInfo.TargetUri.ToString()
						};

					WebView.IsVisible = true;
				}
				catch (Exception exception)
				{
					IsPostingSelfie = false;
				}
			}
			else
			{
				IsPostingSelfie = false;
			}
		}

		/// <summary>
		/// The first callback runs on a successful post, the second only clears the flag, and the
		/// third also shows an error.
		/// </summary>
		async Task PostOnFacebook(Stream imageStream, string facebookPlaceId)
		{
			await DependencyService.Get<IFacebookManager>()
				.PostImage("Installez l'App Priretro et récupérez 15 euros de bons d'achat !", facebookPlaceId,
					imageStream,
					() =>
					{
						// Wait blocks the callback until the SelfieShared event has been sent, so
						// the success message follows it.
						new EndUserCustomerMasterService(Dordatro.Mobile.Configuration.Instance.CustomerMasterUrl,
							App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector).SendEvent(
							DordatroEventFactory.CreateEventFromType(DordatroEventSource.Mobile,
								DordatroEventTypes.SelfieShared,
								Dordatro.Mobile.Configuration.Instance.Brand,
								App.Instance.PersonManager.Person.Id)).Wait();

						IsPostingSelfie = false;
						UserDialogs.Instance.ShowSuccess("Votre selfie a été partagé !", 2000);
					}, () => { IsPostingSelfie = false; }, () =>
					{
						IsPostingSelfie = false;
						UserDialogs.Instance.ShowError(
							"Une erreur est survenue lors du partage de votre selfie",
							2000);
					});
		}
	}
}
