/*
 * Receipt data for the receipt service: status, image id, rejection reason and creation time, plus
 * brand, date and total as ReceiptItems holding two string readings each.
 */
using System;

namespace Dordatro.Mobile.Receipts
{
    public class Receipt
    {
		public string Id { get; set; }
		public ReceiptStatus Status { get; set; }
		public string ImageId { get; set; }
		public ReceiptItem Brand { get; set; }
		public ReceiptItem Date { get; set; }
		public ReceiptItem Total { get; set; }
		public string RejectionReason { get; set; }
		public DateTime DateCreated { get; set; }
    }

	public class ReceiptItem
	{
		public string AnalysedValue { get; set; }
		public string ExtractedValue { get; set; }
	}
}
