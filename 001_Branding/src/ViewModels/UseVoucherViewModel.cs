/*
 * Holds a voucher for display and copies its code into Barcode, which is drawn with fixed 250×85
 * encoding options.
 */
using System;

using GalaSoft.MvvmLight;

using Dordatro.Mobile.Loyalty;

using ZXing.Common;

namespace Branding.ViewModels
{ 
    public class UseVoucherViewModel : ViewModelBase
	{
		private string barcode;
		private Voucher voucher;

		public UseVoucherViewModel()
		{ 
			BarcodeOptions = new EncodingOptions
			{
				Height = 85,
				Width = 250,
				Margin = 5
			};
        }

		public Voucher Voucher
		{
			get
			{
				return this.voucher;
			}
			set
			{
				Set(ref this.voucher, value);

				// A null voucher leaves the previous Barcode in place.
				if(voucher != null)
				{
					Barcode = voucher.Code;
				}
			}
		}

		public string Barcode
		{
			get
			{
				return barcode;
			}
			private set
			{ 
				// Only a 13-character code is stored, for example "1234567890123". Any other
				// length keeps the old barcode.
				if (!String.IsNullOrEmpty(value) && value.Length == 13)
				{
					Set(ref barcode, value);	
				}
			}
		}

		public EncodingOptions BarcodeOptions { get; private set; }
	}
}
