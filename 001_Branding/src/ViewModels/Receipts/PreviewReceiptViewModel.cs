/*
 * Shows a captured receipt photo and sends it to the receipts service once. The byte constructor
 * first runs the parameterless one, which builds the upload command, and then stores the bytes and
 * wraps them as an image source. An upload marks the view busy and disables the command before
 * sending through NetworkManager. The returned status then picks a dialog, and each dialog's
 * action navigates back. UploadImage and CanUploadImage share the imageIsUploaded flag.
 */
using System;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Dordatro.Mobile.Receipts;
using Xamarin.Forms;

namespace Branding.ViewModels.Receipts
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class PreviewReceiptViewModel : ViewModelBase
    {
        /// <summary>
        /// The same array is both sent by UploadImage and read by the image source's stream
        /// factory.
        /// </summary>
        byte[] image;

        bool imageIsUploaded;
        bool imageIsUploading;

        public PreviewReceiptViewModel()
        {
            UploadImageCommand = new RelayCommand(UploadImage, CanUploadImage);

            imageIsUploaded = false;
            imageIsUploading = false;
        }

        /// <summary>
        /// The chained this() runs first, so the command exists before the image is set.
        /// </summary>
        public PreviewReceiptViewModel(byte[] image) : this()
        {
            SetImage(image);
        }

        public bool ImageIsUploading
        {
            get => imageIsUploading;
            private set => Set(ref imageIsUploading, value);
        }

        public RelayCommand UploadImageCommand { get; private set; }

        /// <summary>
        /// This property raises no change notification; its only assignment here is in SetImage,
        /// reached from the constructor.
        /// </summary>
        public ImageSource Image { get; set; }

        void SetImage(byte[] image)
        {
            this.image = image;
            // The factory makes a new MemoryStream over the same array each time it is called, so
            // the source can be read more than once.
            Image = ImageSource.FromStream(() => new System.IO.MemoryStream(image));
        }

        async void UploadImage()
        {
            ImageIsUploading = true;
            // Set before the send, so the command stays disabled after one attempt, whether it
            // succeeds or fails; only an attempt that could not run offline resets it.
            imageIsUploaded = true;
            // Without this call a bound button would not query CanUploadImage again, and it would
            // stay enabled.
            UploadImageCommand.RaiseCanExecuteChanged();

            // A new service is built for each attempt from the shared configuration and app
            // instances.
            var endUserReceiptsService = new EndUserReceiptsService(Configuration.Instance.ReceiptsUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            await NetworkManager.ExecuteNetworkOperationIfPossible(async () =>
            {
                try
                {
                    var receipt = await endUserReceiptsService.SendReceipt(image);

                    // Busy is cleared before the switch, so the indicator stops before any dialog
                    // appears.
                    ImageIsUploading = false;

                    switch (receipt.Status)
                    {
                        case ReceiptStatus.NotHandledYet:
                            // NotHandledYet means the photo was accepted for later review. "Ticket
                            // suivant" pops one page to take another photo, and "Terminer" returns
                            // to the root page.
                            UserDialogs.Instance.Confirm(new ConfirmConfig
                            {
                                Title = "Ticket envoyé !",
                                Message = "Votre photo a bien été envoyée et sera validée sous 48h.\n\nSouhaitez-vous photographier un autre ticket ?",
                                CancelText = "Terminer",
                                OkText = "Ticket suivant",
                                OnAction = async scanAgain =>
                                {
                                    if (scanAgain)
                                        await App.Instance.PopViewAsync();
                                    else
                                        await App.Instance.PopToRootAsync();
                                }
                            });
                            break;
                        case ReceiptStatus.InvalidDate:
                            UserDialogs.Instance.Alert(new AlertConfig { Title = "Date invalide", Message = "La date détectée dans votre ticket est trop ancienne.", OnAction = async () => await App.Instance.PopViewAsync() });
                            break;
                        case ReceiptStatus.Duplicated:
                            UserDialogs.Instance.Alert(new AlertConfig { Title = "Doublon", Message = "Ce ticket a déjà été scanné, désolé.", OnAction = async () => await App.Instance.PopViewAsync() });
                            break;
                        // Any status not named above gets the retake message, and its dialog also
                        // pops one page.
                        default:
                            UserDialogs.Instance.Alert(new AlertConfig { Title = "Probleme avec la photo", Message = "Impossible d'analyser votre photo. Veuillez la reprendre svp.", OnAction = async () => await App.Instance.PopViewAsync() });
                            break;
                    }
                }
                catch
                {
                    // Any exception from the send ends here. Busy is cleared, but imageIsUploaded
                    // stays true, so the command stays disabled.
                    ImageIsUploading = false;

                    UserDialogs.Instance.Alert(new AlertConfig { Title = "Erreur", Message = "Impossible d'analyser votre photo. Veuillez la reprendre svp.", OnAction = async () => await App.Instance.PopViewAsync() });
                }
            });

            // Offline nothing was sent, so the button is given back for another try.
            if (!NetworkManager.IsNetworkAvailable())
            {
                ImageIsUploading = false;
                imageIsUploaded = false;
                UploadImageCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The command is enabled only until the first attempt starts.
        /// </summary>
        bool CanUploadImage() => !imageIsUploaded;
    }
}
