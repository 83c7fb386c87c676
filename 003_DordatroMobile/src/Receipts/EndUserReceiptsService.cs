/*
 * Reads and uploads the signed-in user's receipts through HttpServiceBase. Both getters call
 * /me/receipt with a status query value, time the request with a Stopwatch and report it to the
 * performance collector afterwards. SendReceipt instead posts the image bytes under the field name
 * "image" with a file name built from the current UTC time, and records no timing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Dordatro.Mobile.Receipts
{
    public class EndUserReceiptsService : HttpServiceBase
    {
        protected readonly IAuthenticationProvider _authenticationProvider;
        protected readonly IPerformanceCollector performanceCollector;

        public EndUserReceiptsService(string receiptsUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) : base(receiptsUrl, authenticationProvider)
        {
            if (string.IsNullOrEmpty(receiptsUrl))
                throw new ArgumentNullException("receiptsUrl");
            if (authenticationProvider == null)
                throw new ArgumentNullException("authenticationProvider");
            _authenticationProvider = authenticationProvider;

            // A null collector becomes a NullPerformanceCollector, so the Track calls below need
            // no null checks.
            if (performanceCollector == null)
            {
                this.performanceCollector = new NullPerformanceCollector();
            }
            else
            {
                this.performanceCollector = performanceCollector;
            }
        }

		public async Task<IEnumerable<Receipt>> GetReceipts(ReceiptStatus receiptStatus)
		{
            var queryString = new Dictionary<string, object>();
            // ToString yields the enum member's name, not its number, so the server receives the
            // name as the status value.
            queryString.Add("status", receiptStatus.ToString());

            var timeStart = Stopwatch.StartNew();

            IEnumerable<Receipt> result = await this.Get<IEnumerable<Receipt>>("/me/receipt", queryString);

            timeStart.Stop();
            await this.performanceCollector.Track("GET", "/me/receipt", timeStart.Elapsed);

            return result;
        }

		public async Task<IEnumerable<Receipt>> GetAllReceipts()
        {
            var queryString = new Dictionary<string, object>();
            // The literal "none" takes the place of an enum name; otherwise the call matches
            // GetReceipts.
            queryString.Add("status", "none");

            var timeStart = Stopwatch.StartNew();

            IEnumerable<Receipt> result = await this.Get<IEnumerable<Receipt>>("/me/receipt", queryString);

            timeStart.Stop();
            await this.performanceCollector.Track("GET", "/me/receipt", timeStart.Elapsed);

            return result;
        }

		public async Task<Receipt> SendReceipt(byte[] image)
		{
            // A null image throws before the clock is read or any request is made.
            if(image==null)
                throw new ArgumentNullException("image");
            var today = DateTime.UtcNow;
            // "HH" is the 24-hour clock, so 01:05 and 13:05 UTC on the same day give
            // receipt_20240101_010500.jpg and receipt_20240101_130500.jpg.
            var fileName = "receipt_" + today.ToString("yyyyMMdd_HHmmss") + ".jpg";
            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            // PostFile receives the path, the field name "image", the bytes and the generated
            // name, and the Receipt it returns is passed back unchanged.
            Receipt result = await this.PostFile<Receipt>("/me/receipt", "image", image, fileName, parameterDictionary).ConfigureAwait(false);

            return result;
        }
    }
}
