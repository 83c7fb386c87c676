/*
 * Display texts for one receipt, kept beside the raw Receipt they came from; ReceiptCleaner fills
 * them.
 */
using Dordatro.Mobile.Receipts;

namespace Branding.ViewModels.Receipts
{
    public class ReceiptModel
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Total { get; set; }
        public string Status { get; set; }
        public Receipt Receipt { get; set; }
    }
}
