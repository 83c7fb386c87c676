using System;
using System.Globalization;
using Acr.UserDialogs;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile.Receipts;
using Xamarin.Forms;

namespace Branding.ViewModels.Receipts
{
    /// <summary>
    /// Turns a Receipt into display strings for the receipt list, substituting a French fallback
    /// text for each field that is missing or fails to parse.
    /// </summary>
    public class ReceiptCleaner
    {
        public static ReceiptModel ConvertToReceiptModel(Receipt receipt)
        {
            var title = ConsolidateEntry(receipt.Brand, "Inconnu");
            var subTitle = ConsolidateAsDate(receipt.Date, "Pas de date détectée");
            var total = ConsolidateAsNumber(receipt.Total, "Pas de montant détecté");
            // Default status; it stays for Rejected receipts whose reason matches none of the
            // three known codes, and for any other status not listed below (the refusals).
            var status = "Rejeté par l'opérateur";

            // Overwrites DateCreated on the passed-in receipt itself, so converting the same
            // receipt twice shifts it again when its Kind is not Local.
            receipt.DateCreated = receipt.DateCreated.ToLocalTime();

            switch (receipt.Status)
            {
                case ReceiptStatus.NotHandledYet:
                case ReceiptStatus.ToBeValidated:
                    status = "En cours de validation";
                    break;
                case ReceiptStatus.Validated:
                    status = "Validé";
                    break;
                case ReceiptStatus.Duplicated:
                    status = "Ticket déjà scanné";
                    break;
                case ReceiptStatus.Unattached:
                case ReceiptStatus.NotImage:
                    status = "Scan impossible";
                    break;
                case ReceiptStatus.InvalidDate:
                    status = "Ticket trop ancien";
                    break;
                case ReceiptStatus.Rejected:
                    switch (receipt.RejectionReason)
                    {
                        case "MissingInfo":
                            status = "Information manquante";
                            break;
                        case "Unreadable":
                            status = "Ticket illisible";
                            break;
                        case "Unrecognized":
                            status = "Point de vente non rattaché au programme";
                            break;
                    }
                    break;
            }

            return new ReceiptModel
            {
                Title = title,
                SubTitle = subTitle,
                Total = total,
                Status = status,
                Receipt = receipt
            };
        }

        /// <summary>
        /// AnalysedValue takes priority over ExtractedValue; a null item or both values null yields
        /// defaultValue.
        /// </summary>
        static string ConsolidateEntry(ReceiptItem item, string defaultValue)
        {
            if (item == null)
                return defaultValue;

            if (item.AnalysedValue != null)
                return item.AnalysedValue;

            if (item.ExtractedValue != null)
                return item.ExtractedValue;

            return defaultValue;
        }

        static string ConsolidateAsDate(ReceiptItem item, string defaultValue)
        {
            // When the entry is missing, value is the fallback text, which fails to parse and
            // lands in the catch, so the same fallback is returned.
            var value = ConsolidateEntry(item, defaultValue);

            try
            {
                // Parsing uses the current culture, so the same text can parse differently or
                // throw depending on the device locale. A text without a time zone is read as
                // UTC, so the conversion below leaves the receipt's own time as it is.
                var date = DateTime.Parse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

                date = date.ToUniversalTime();

                return string.Format(Resources.AppResources.ReceiptOfDate, date.ToString("g"));
            }
            catch
            {
                return defaultValue;
            }
        }

        static string ConsolidateAsNumber(ReceiptItem item, string defaultValue)
        {
            // A missing entry yields the fallback text, which fails to parse and returns
            // defaultValue through the catch.
            var value = ConsolidateEntry(item, defaultValue);

            try
            {
                // Commas become dots before parsing with the invariant culture, e.g. "12,50" becomes
                // "12.50", which gives 12.5 whatever the device's culture.
                var number = double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);

                // Uses the current culture's default number format, e.g. 12.5 shows as "12,5 €"
                // under a comma-decimal culture.
                return number + " €";
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
