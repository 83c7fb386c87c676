/*
 * Wraps a loyalty web service for the signed-in user. Each public method builds a path, and
 * sometimes a query or body, then calls a Get, Post or Put helper from HttpServiceBase. It times
 * that call with a Stopwatch and reports the HTTP verb, a route template and the elapsed time to
 * the performance collector before returning the result. The constructor checks its arguments and
 * always leaves a non-null collector, so every method can call Track directly.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Dordatro.Mobile.CustomerMaster;

namespace Dordatro.Mobile.Loyalty
{
	public class EndUserLoyaltyService : HttpServiceBase
	{
		protected readonly IAuthenticationProvider _authenticationProvider;

		protected readonly IPerformanceCollector performanceCollector;

		public EndUserLoyaltyService (string loyaltyUrl,
			IAuthenticationProvider authenticationProvider,
			IPerformanceCollector performanceCollector)
			: base (loyaltyUrl, authenticationProvider)
		{
			// The base constructor has already received loyaltyUrl before this check runs. An
			// empty string is rejected here too, but with ArgumentNullException.
			if (string.IsNullOrEmpty (loyaltyUrl)) {
				throw new System.ArgumentNullException ("loyaltyUrl");
			}
			if (authenticationProvider == null) {
				throw new System.ArgumentNullException ("authenticationProvider");
			}
			_authenticationProvider = authenticationProvider;
			// A missing collector is replaced by a NullPerformanceCollector, so the Track calls
			// below never run on a null reference.
			if (performanceCollector == null) {
				this.performanceCollector = new NullPerformanceCollector ();
			} else {
				this.performanceCollector = performanceCollector;
			}
		}

		public async Task<IEnumerable<Voucher>> GetAvailableVouchers ()
		{
			Dictionary<string, object> query = new Dictionary<string, object>();
			// This asks the service for vouchers sorted by end date, latest end date first.
			query.Add ("sort", "enddate");
			query.Add ("sortDirection", "descending");
			// The stopwatch covers only the awaited Get call. The Track call afterwards is not
			// included in the measured time.
			Stopwatch stopwatch = Stopwatch.StartNew ();
			// ConfigureAwait(false) lets the rest of the method continue without returning to the
			// caller's synchronization context.
			var vouchers = await this.Get<IEnumerable<Voucher>> ("/me/loyaltyvoucher", query).ConfigureAwait (continueOnCapturedContext: false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("GET", "/me/loyaltyvoucher", stopwatch.Elapsed);
			return vouchers;


		}

		public async Task<IEnumerable<Transaction>> GetTransactions ()
		{
			string path = "/me/loyaltytransaction";
			Stopwatch stopwatch = Stopwatch.StartNew ();
			var transactions = await this.Get<IEnumerable<Transaction>> (path).ConfigureAwait (false);
			stopwatch.Stop();
			await this.performanceCollector.Track ("GET", path, stopwatch.Elapsed);
			return transactions;
		}

		public async Task<IEnumerable<Offer>> GetOffers ()
		{
			var path = "/me/loyaltyoffer";
			var query = new Dictionary<string, object>();
			// Only offers that are pending and have an OnDemand schedule type are requested.
			query.Add ("status", "pending");
			query.Add ("scheduleType", "OnDemand");
			Stopwatch stopwatch = Stopwatch.StartNew ();
			var offers = await this.Get<IEnumerable<Offer>> (path, query).ConfigureAwait (false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("GET", path, stopwatch.Elapsed);
			return offers;
		}

		public async Task<LoyaltyProgram> GetLoyaltyProgram ()
		{
			string path = "/me/loyaltyprogram";
			Stopwatch stopwatch = Stopwatch.StartNew ();
			var program = await this.Get<LoyaltyProgram> (path).ConfigureAwait (false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("GET", path, stopwatch.Elapsed);
			return program;
		}

		public async Task<IEnumerable<Rule>> GetRules ()
		{
			string path = "/me/loyaltyrule";
			Stopwatch stopwatch = Stopwatch.StartNew ();
			var rules = await this.Get<IEnumerable<Rule>> (path).ConfigureAwait (false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("GET", path, stopwatch.Elapsed);
			return rules;
		}

		public async Task<Voucher> CreateVoucher (string offerId)
		{
			if (string.IsNullOrEmpty (offerId)) {
				throw new System.ArgumentNullException ("offerId");
			}
			// The form body is an empty dictionary. The offer is identified only through the path.
			var fields = new Dictionary<string, string> { };
			Stopwatch stopwatch = Stopwatch.StartNew ();
			var voucher = await this.Post<Voucher> (string.Format ("/me/loyaltyvoucher/{0}", offerId), fields).ConfigureAwait (false);
			stopwatch.Stop ();
			// Tracking records the route template rather than the real id, so timings for
			// different offers are grouped under one key.
			await this.performanceCollector.Track ("POST", "/me/loyaltyvoucher/{offerId}", stopwatch.Elapsed);
			return voucher;
		}

		public async Task UseVoucher (string voucherCode)
		{
			if (string.IsNullOrEmpty (voucherCode)) {
				throw new System.ArgumentNullException ("voucherCode");
			}
			Stopwatch stopwatch = Stopwatch.StartNew ();
			// Unlike the other calls, this path has no /me segment, so the voucher is addressed by
			// its code alone. The body is a literal empty JSON object.
			await this.Put (string.Format ("/loyaltyvoucher/{0}", voucherCode), null, "{}").ConfigureAwait (continueOnCapturedContext: false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("PUT", "/loyaltyvoucher/{voucherCode}", stopwatch.Elapsed);
		}

		public async Task SetSponsorCode (DordatroEventSource source, string brand, string sponsorCode)
		{
			if (string.IsNullOrEmpty (sponsorCode)) {
				throw new System.ArgumentNullException ("sponsorCode");
			}
			Stopwatch stopwatch = Stopwatch.StartNew ();
			// The source enum is written into the path using its ToString name.
			await this.Post<object> (string.Format ("/me/sponsor/{0}/source/{1}/brand/{2}", sponsorCode, source.ToString(), brand), "{}").ConfigureAwait (continueOnCapturedContext: false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("POST", "/me/sponsor/{sponsorCode}/source/{source}/brand/{brand}", stopwatch.Elapsed);
		}

		public async Task<SetPhysicalCardNumberResult> SetPhysicalCardNumber (string physicalCardNumber)
		{

			if (string.IsNullOrEmpty (physicalCardNumber)) {
				throw new System.ArgumentNullException ("physicalCardNumber");
			}
			Stopwatch stopwatch = Stopwatch.StartNew ();
			// The card number goes straight into the path, and the service's response is returned
			// as a SetPhysicalCardNumberResult.
			var result = await this.Post<SetPhysicalCardNumberResult> (string.Format ("/me/physicalcard/{0}", physicalCardNumber), "{}").ConfigureAwait (continueOnCapturedContext: false);
			stopwatch.Stop ();
			await this.performanceCollector.Track ("POST", "/me/physicalcard/{physicalCardNumber}", stopwatch.Elapsed);
			return result;
		}

		public async Task SetStoreReference (DordatroEventSource source, string brand, string storeReferenceCode)
		{
			// Unlike SetSponsorCode, this method requires a non-empty brand as well as the code.
			if (string.IsNullOrEmpty (brand)) {
				throw new System.ArgumentNullException ("brand");
			}
			if (string.IsNullOrEmpty (storeReferenceCode)) {
				throw new System.ArgumentNullException ("storeReferenceCode");
			}
			Stopwatch stopwatch = Stopwatch.StartNew ();
			await this.Post<object> (string.Format ("/me/storeReference/{0}/source/{1}/brand/{2}", storeReferenceCode, source.ToString (), brand), "{}").ConfigureAwait (continueOnCapturedContext: false);
			stopwatch.Stop ();
			// As in the other methods, a fixed template with placeholders is tracked, so timings
			// are keyed by route and not by the specific code, source or brand.
			await this.performanceCollector.Track ("POST", "/me/storeReference/{storeReferenceCode}/source/{source}/brand/{brand}", stopwatch.Elapsed);
		}

	}
}
