/*
 * Drives a receipts screen: on load it clears three observable lists, fetches the user's receipts
 * when the network allows, and sorts each one by status into validating, validated or refused
 * lists. A new receipt comes either from the live camera page, once camera permission is granted,
 * or from a library photo whose bytes go to a preview page. Selecting a validated receipt loads
 * its detail view model away from the UI thread, then pushes the receipt page on the main thread.
 * The same help page opens on first run and from the help command.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Branding.Resources;
using Branding.Views.Receipts;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using GalaSoft.MvvmLight.Command;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Dordatro.Mobile;
using Dordatro.Mobile.Receipts;
using Xamarin.Forms;

#endregion

namespace Branding.ViewModels.Receipts
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class ScanReceiptViewModel : FirstRunSupportViewModel
    {
        /// <summary>
        /// Backing field for SelectedValidatedItem; assigning through the property is what opens a
        /// receipt.
        /// </summary>
        private ReceiptModel selectedValidatedItem;

        /// <summary>
        /// The three collections are created once here and only cleared afterwards, so bindings
        /// keep the same instances across reloads.
        /// </summary>
        public ScanReceiptViewModel() : base("ScanReceipt")
        {
            NewReceiptCommand = new RelayCommand(async () => await NewReceipt());
            ShowHelpCommand = new RelayCommand(ShowHelp);

            ValidatedReceipts = new ObservableCollection<ReceiptModel>();
            RefusedReceipts = new ObservableCollection<ReceiptModel>();
            ValidatingReceipts = new ObservableCollection<ReceiptModel>();
        }

        public ObservableCollection<ReceiptModel> ValidatedReceipts { get; private set; }
        public ObservableCollection<ReceiptModel> ValidatingReceipts { get; private set; }
        public ObservableCollection<ReceiptModel> RefusedReceipts { get; private set; }

        public ReceiptModel SelectedValidatedItem
        {
            get => selectedValidatedItem;
            set
            {
                // Set returns true only when the value changes, so re-selecting the current item
                // does not open it again.
                if (Set(nameof(SelectedValidatedItem), ref selectedValidatedItem, value))
                {
                    ShowReceipt(value);
                }
            }
        }

        public RelayCommand NewReceiptCommand { get; private set; }
        public RelayCommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// Follows the same preview path as a photo picked from the library.
        /// </summary>
        public async Task SetImage(byte[] image)
        {
            await App.Instance.PushViewAsync(new PreviewReceiptView
            {
                BindingContext = new PreviewReceiptViewModel(image)
            });
        }

        public async Task NewReceipt()
        {
            // The result is the text of the tapped button, so each branch compares it with the
            // same resource string used to build the sheet; cancel or dismissal matches neither
            // branch and does nothing.
            var result = await App.Instance.MainPage.DisplayActionSheet(
                AppResources.NewReceipts + Environment.NewLine + "(Hors tickets de l'hyper)",
                AppResources.Cancel, null, AppResources.NewReceipt, AppResources.PickReceipt);

            if (AppResources.NewReceipt.Equals(result, StringComparison.OrdinalIgnoreCase))
            {
                var permStatus =
                    await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

                // If the permission is not granted, the method ends silently without navigating.
                if (permStatus[Permission.Camera] == PermissionStatus.Granted)

                {
                    await App.Instance.PushViewAsync(new LiveCameraPage());
                }
            }
            else if (AppResources.PickReceipt.Equals(result, StringComparison.OrdinalIgnoreCase))
            {
                await PickPhotoFromLibrary();
            }
        }

        protected override async Task OnBeforeLoad()
        {
            // Clearing first makes each load replace the lists rather than append to them.
            ValidatedReceipts.Clear();
            ValidatingReceipts.Clear();
            RefusedReceipts.Clear();

            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                UserDialogs.Instance.ShowLoading("Chargement de vos tickets");

                try
                {
                    // A new service is built on every load, using the current configured URL and
                    // the app's authentication provider.
                    foreach (var receipt in
                        await new EndUserReceiptsService(Configuration.Instance.ReceiptsUrl,
                                App.Instance.AuthenticationProvider,
                                App.Instance.PerformanceCollector)
                            .GetAllReceipts())
                    {
                        switch (receipt.Status)
                        {
                            case ReceiptStatus.ToBeValidated:
                                ValidatingReceipts.Add(ReceiptCleaner.ConvertToReceiptModel(receipt));
                                break;
                            case ReceiptStatus.Validated:
                                ValidatedReceipts.Add(ReceiptCleaner.ConvertToReceiptModel(receipt));
                                break;
                            // Five distinct refusal statuses all land in the single refused list.
                            case ReceiptStatus.UnknownStore:
                            case ReceiptStatus.EligibleProductNotFound:
                            case ReceiptStatus.IncorrectAmount:
                            case ReceiptStatus.UsedUpGain:
                            case ReceiptStatus.UnReadable:
                                RefusedReceipts.Add(ReceiptCleaner.ConvertToReceiptModel(receipt));
                                break;
                            // Any other status is skipped and the receipt appears in no list.
                            default:
                                continue;
                        }
                    }
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
                    return;
                }
                // Reached only on success, since the error path returns after hiding the loader
                // itself.
                UserDialogs.Instance.HideLoading();
            });
        }

        protected override async Task OnFirstRun()
        {
            await ShowHelpCore();
        }

        private async Task PickPhotoFromLibrary()
        {
            // When picking is unsupported the method returns without any message.
            if (CrossMedia.Current.IsPickPhotoSupported)
            {
                var file = await CrossMedia.Current.PickPhotoAsync();

                // A null file means the user closed the picker without choosing.
                if (file == null)
                    return;

                byte[] image = null;
                using (var stream = file.GetStream())
                {
                    // The buffer is sized from the stream length before reading the whole photo
                    // into memory.
                    image = new byte[stream.Length];
                    stream.Read(image, 0, image.Length);
                }

                await App.Instance.PushViewAsync(new PreviewReceiptView
                {
                    BindingContext = new PreviewReceiptViewModel(image)
                });
            }
        }

        private async void ShowReceipt(ReceiptModel receipt)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Chargement de l'image");

                var viewModel = new ReceiptViewModel(receipt);
                // ConfigureAwait(false) lets the rest run off the UI thread, which is why
                // navigation below is marshalled back with BeginInvokeOnMainThread.
                await viewModel.OnLoad().ConfigureAwait(false);

                UserDialogs.Instance.HideLoading();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Instance.PushViewAsync(new ReceiptView
                    {
                        BindingContext = viewModel
                    });
                });
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(new AlertConfig
                {
                    Message = "Impossible de charger l'image de votre ticket.",
                    Title = "Erreur"
                });
            }
        }

        /// <summary>
        /// Wraps the awaitable core so it fits the Action taken by RelayCommand; OnFirstRun awaits
        /// the same core directly.
        /// </summary>
        private async void ShowHelp()
        {
            await ShowHelpCore();
        }

        private async Task ShowHelpCore()
        {
            await App.Instance.PushViewAsync(new FirstRunReceiptView());
        }
    }
}
