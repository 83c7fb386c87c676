/*
 * Shows one receipt's title and downloads its photo. OnLoad posts the title to the main thread. It
 * then fetches the image bytes by the receipt's ImageId through EndUserContentsService. Finally it
 * wraps the bytes as an ImageSource on the main thread and notifies the view.
 */
using System.IO;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using Dordatro.Mobile;
using Dordatro.Mobile.Contents;
using Xamarin.Forms;

namespace Branding.ViewModels.Receipts
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class ReceiptViewModel : ViewModelBase, ILoadableViewModel
    {
        readonly ReceiptModel receipt;

        public ReceiptViewModel(ReceiptModel receipt)
        {
            this.receipt = receipt;
        }

        public string Title { get; private set; }
        public ImageSource Image { get; private set; }

        public async Task OnLoad()
        {
            Device.BeginInvokeOnMainThread(SetTitle);

            var receiptsService = new EndUserContentsService(Configuration.Instance.ContentsUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);

            // The download is awaited before the image is built, so the view shows no image until
            // it completes.
            var image = await receiptsService.Get(this.receipt.Receipt.ImageId);

            Device.BeginInvokeOnMainThread(() =>
            {
                Image = ImageSource.FromStream(() => new MemoryStream(image));
                // Image has a private setter with no notification, so the change is raised by
                // hand.
                RaisePropertyChanged(nameof(Image));
            });
        }

        void SetTitle()
        {
            Title = receipt.Title;
            RaisePropertyChanged(nameof(Title));
        }
    }
}
