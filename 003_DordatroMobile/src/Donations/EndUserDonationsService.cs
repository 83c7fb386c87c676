/*
 * Calls the signed-in user's charity endpoints through the HttpServiceBase helpers to list
 * charities, read one, or post a donation. Each call starts a Stopwatch, awaits the base Get or
 * Post, stops the clock and then reports the verb, path and elapsed time to the performance
 * collector. Because the report follows the awaited request, a request that throws is never
 * tracked.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;

namespace Dordatro.Mobile.Donations
{
    public class EndUserDonationsService : HttpServiceBase
    {
        protected readonly IAuthenticationProvider _authenticationProvider;
        protected readonly IPerformanceCollector performanceCollector;

        public EndUserDonationsService(string charityUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) : base(charityUrl, authenticationProvider)
        {
            if (string.IsNullOrEmpty(charityUrl))
                throw new ArgumentNullException("charityUrl");
            if (authenticationProvider == null)
                throw new ArgumentNullException("authenticationProvider");
            _authenticationProvider = authenticationProvider;

            // Falling back to a NullPerformanceCollector keeps every later Track call on a
            // non-null object, so callers may pass null.
            if (performanceCollector == null)
            {
                this.performanceCollector = new NullPerformanceCollector();
            }
            else
            {
                this.performanceCollector = performanceCollector;
            }
        }

        public async Task<IEnumerable<Charity>> GetCharities()
        {
            var timeStart = Stopwatch.StartNew();

            var path = "/me/charity";
            var result = await this.Get<IEnumerable<Charity>>(path).ConfigureAwait(false);

            timeStart.Stop();
            await this.performanceCollector.Track("GET", path, timeStart.Elapsed);

            return result;
        }

        public async Task<Charity> GetCharity(string charityId)
        {
            var timeStart = Stopwatch.StartNew();

            // charityId is inserted as given, so "42" yields /me/charity/42/, and that same string
            // is both requested and tracked.
            var path = string.Format("/me/charity/{0}/", charityId);
            var result = await this.Get<Charity>(path).ConfigureAwait(false);

            timeStart.Stop();
            await this.performanceCollector.Track("GET", path, timeStart.Elapsed);

            return result;
        }


        public async Task<Object> Donate(string charityId, string donationModeId)
        {
            var timeStart = Stopwatch.StartNew();

            // The body is serialized from this one-entry map, so mode "m1" posts
            // {"DonationModeId":"m1"}.
            var donationObj = new Dictionary<string, string>();
            donationObj.Add("DonationModeId", donationModeId);

            var path = string.Format("/me/charity/{0}/donation/", charityId);
            var result = await this.Post<object>(path, JsonConvert.SerializeObject(donationObj)).ConfigureAwait(false);

            timeStart.Stop();
            await this.performanceCollector.Track("POST", path, timeStart.Elapsed);

            return result;
        }
    }
}
