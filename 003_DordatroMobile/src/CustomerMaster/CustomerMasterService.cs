namespace Dordatro.Mobile.CustomerMaster
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// A class representing services to use to communicate with the DordatroCustomerMasterServices.
    /// </summary>
    public class CustomerMasterService : HttpServiceBase
    {
        /// <summary>
        /// A read-only reference to the <see cref="IAuthenticationProvider"/> that is used to provider restriced service access.
        /// </summary>
        protected readonly IAuthenticationProvider _authenticationProvider;

        /// <summary>
        /// A read-only reference to the <see cref="IPerformanceCollector"/> that is used to collect performance metrics while communicating with the Dordatro customer master services.
        /// </summary>
        protected readonly IPerformanceCollector performanceCollector;

        /// <summary>
        /// A reference to the cache used by the service.
        /// </summary>
        protected readonly ICache cache;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerMasterService"/> class.
        /// </summary>
        /// <param name="customerMasterUrl">The root URl to the customer master services.</param>
        /// <param name="authenticationProvider">The <see cref="IAuthenticationProvider"/> that provides restricted access to the Dordatro Customer Master Services.</param>
        /// <param name="performanceCollector">The <see cref="IPerformanceCollector"/> used to collect performance metrics while communicating with the Dordatro customer master services, or <c>null</c> to create a <see cref="NullPerformanceCollector"/>.</param>
        public CustomerMasterService(string customerMasterUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector)
            : base(customerMasterUrl, authenticationProvider)
        {
            // An empty URL is rejected here too, but with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(customerMasterUrl))
            {
                throw new ArgumentNullException(nameof(customerMasterUrl));
            }

            if (authenticationProvider == null)
            {
                throw new ArgumentNullException(nameof(authenticationProvider));
            }

            this._authenticationProvider = authenticationProvider;

            // A missing collector is replaced so every Track call below can run without a null
            // check.
            if (performanceCollector == null)
            {
                this.performanceCollector = new NullPerformanceCollector();
            }
            else
            {
                this.performanceCollector = performanceCollector;
            }

            // Each instance gets its own cache, so cached stores are not shared between service
            // instances.
            this.cache = new DictionaryCache();
        }

        /// <summary>
        /// Asynchronously loads the person with the specified physical card number.
        /// </summary>
        /// <param name="physicalCardNumber">The physical card number of the person to load.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task<Person> LoadPersonFromPhysicalCardNumber(string physicalCardNumber)
        {
            if (string.IsNullOrEmpty(physicalCardNumber))
            {
                throw new ArgumentNullException(nameof(physicalCardNumber));
            }

            // Every failure in either request, or in tracking, is swallowed here, so a caller
            // cannot tell a missing card from a network or server error: both yield null.
            try
            {
                Stopwatch stopWatch = Stopwatch.StartNew();
                // The card number is placed into the path unescaped, so it must not contain
                // characters that change the URL's meaning, such as a slash.
                IEnumerable<PersonSummary> results = await this.Get<IEnumerable<PersonSummary>>(string.Format("/person/search/{0}", physicalCardNumber)).ConfigureAwait(false);
                // An empty or null search result ends the lookup after one request and is timed
                // under the search route only.
                if (results == null || !results.Any())
                {
                    stopWatch.Stop();
                    // Metrics use the route template rather than the concrete path, so all card
                    // numbers aggregate under one key.
                    await this.performanceCollector.Track("GET", "/person/search/{physicalCardNumber}", stopWatch.Elapsed);

                    return null;
                }
                else
                {
                    stopWatch.Stop();
                    await this.performanceCollector.Track("GET", "/person/search/{physicalCardNumber}", stopWatch.Elapsed);

                    // When several summaries match, only the first is loaded; the rest are
                    // ignored.
                    string id = results.First().Id;
                    // A fresh stopwatch is started so the second request is timed separately from
                    // the search, giving two metric entries per successful lookup.
                    stopWatch = Stopwatch.StartNew();
                    Person person = await this.Get<Person>(string.Format("/person/{0}", id)).ConfigureAwait(false);
                    stopWatch.Stop();
                    await this.performanceCollector.Track("GET", "/person/{id}", stopWatch.Elapsed);

                    return person;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Asynchronously sends the specified <see cref="DordatroEvent"/>.
        /// </summary>
        /// <param name="dordatroEvent">The <see cref="DordatroEvent"/> to send.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task SendEvent(DordatroEvent dordatroEvent)
        {
            if (dordatroEvent == null)
            {
                throw new ArgumentNullException(nameof(dordatroEvent));
            }

            // This call is not timed, unlike the other requests, and its response body is
            // discarded.
            await this.Post<object>("/event", JsonConvert.SerializeObject(dordatroEvent)).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the sign up fields available.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task<IEnumerable<SignUpField>> GetsSignUpFields()
        {
            var stopWatch = Stopwatch.StartNew();
            IEnumerable<SignUpField> result = await this.Get<IEnumerable<SignUpField>>("/organization/signup/fields").ConfigureAwait(false);
            stopWatch.Stop();
            await this.performanceCollector.Track("GET", "/organization/signup/fields", stopWatch.Elapsed);

            return result;
        }

        /// <summary>
        /// Gets the stores that belong to the underlying organization.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task<IEnumerable<Store>> GetStores()
        {
            // Stores are fetched once per service instance and then served from the cache without
            // expiry, so later server changes are not seen until a new instance is created.
            if (this.cache.Contains("STORES"))
            {
                return this.cache.Get<IEnumerable<Store>>("STORES");
            }

            var stopWatch = Stopwatch.StartNew();
            IEnumerable<Store> result = await this.Get<IEnumerable<Store>>("/store").ConfigureAwait(false);
            stopWatch.Stop();
            await this.performanceCollector.Track("GET", "/store", stopWatch.Elapsed);

            // The result is cached even when it is null, so a null response is returned from the
            // cache on every later call.
            this.cache.Put("STORES", result);

            return result;
        }

        /// <summary>
        /// Asynchronously resets the password for the specified user.
        /// </summary>
        /// <param name="username">The username to reset the password for.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task<ResetPasswordResult> ResetPassword(string username)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }

            Stopwatch stopWatch = Stopwatch.StartNew();
            // The username goes into the path escaped and the body is an empty JSON object, as
            // the route itself carries the only input.
            var result = await this.Post<ResetPasswordResult>(string.Format("/login/password/forgot/{0}", Uri.EscapeDataString(username)), "{}").ConfigureAwait(false);
            stopWatch.Stop();
            await this.performanceCollector.Track("POST", "/login/password/forgot/{username}", stopWatch.Elapsed);

            return result;
        }

        /// <summary>
        /// Gets information about the current organization.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public async Task<Organization> GetOrganization()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            var result = await this.Get<Organization>("/organization").ConfigureAwait(false);
            stopWatch.Stop();
            await this.performanceCollector.Track("GET", "/organization", stopWatch.Elapsed);

            return result;
        }
    }
}
