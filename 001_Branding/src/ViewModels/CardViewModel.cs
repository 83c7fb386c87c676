using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using ZXing.Common;

namespace Branding.ViewModels
{
    public class CardViewModel : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// Backing field for CardNumber property
        /// </summary>
        string cardNumber;

        /// <summary>
        /// Create CardViewModel with its barcode options
        /// </summary>
        public CardViewModel()
        {
            // These are the dimensions and margin passed to the barcode rendering.
            BarcodeOptions = new EncodingOptions
            {
                Height = 65,
                Width = 250,
                Margin = 5
            };
        }

        /// <summary>
        /// Gets or sets the card number
        /// </summary>
        public string CardNumber
        {
            get
            {
                return cardNumber;
            }
            private set
            {
                Set(ref cardNumber, value);
            }
        }

        /// <summary>
        /// Gets or sets encoding options for the barcode
        /// </summary>
        public EncodingOptions BarcodeOptions { get; private set; }

        public Task OnLoad()
        {
            var number = App.Instance.PersonManager.Person.Loyalty.PhysicalCardNumber;

            // The physical card number is preferred. The virtual number is used when the physical
            // one is null or empty.
            if (string.IsNullOrEmpty(number))
            {
                number = App.Instance.PersonManager.Person.Loyalty.VirtualCardNumber;
            }

            // Only 12 or 13 character numbers are shown. Any other length leaves CardNumber
            // unchanged, which is null on first load.
            if (number.Length == 12 || number.Length == 13)
            {
                CardNumber = number;
            }

            // Nothing is awaited, so an already completed task satisfies ILoadableViewModel.
            return Task.FromResult<object>(null);
        }
    }
}
