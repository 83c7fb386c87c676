/*
 * Holds a scanned barcode as a bindable property, and offers a load step that does nothing.
 */
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    public class ScanPhysicalCardViewModel : ViewModelBase, ILoadableViewModel
    {
        private string barcode;

        public ScanPhysicalCardViewModel()
        {
        }

        public string Barcode
        {
            get { return barcode; }
            set
            {
                Set(ref barcode, value);
            }
        }

        /// <summary>
        /// Returns an already completed task, so callers awaiting OnLoad continue at once.
        /// </summary>
        public Task OnLoad()
        {
            return Task.FromResult(default(object));
        }
    }
}
