/*
 * A page that keeps one receipt-scan view model, binds it as its data source whenever the page
 * appears, and hands image bytes to it.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Branding.ViewModels.Receipts;


namespace Branding.Views.Receipts
{
    public class LiveCameraPage : ContentPage
    {
        /// <summary>
        /// Created once per page, so its state survives each time the page reappears.
        /// </summary>
        readonly ScanReceiptViewModel viewModel = new ScanReceiptViewModel();

        public LiveCameraPage()
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = viewModel;
            Title = "Scan de tickets";
        }

		public async Task SetImage(byte[] image)
		{
			// Awaiting this lets callers know when the view model has finished with the image.
			await viewModel.SetImage(image);
        }
    }
}
