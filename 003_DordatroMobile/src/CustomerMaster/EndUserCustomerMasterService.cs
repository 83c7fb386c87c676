using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Dordatro.Mobile.CustomerMaster
{
    /// <summary>
    /// This class makes calls to the Customer Master Web API.
    /// </summary>
    public class EndUserCustomerMasterService : HttpServiceBase
    {
        protected readonly IAuthenticationProvider _authenticationProvider;
        protected readonly IPerformanceCollector performanceCollector;

        public EndUserCustomerMasterService(string customerMasterUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) : base(customerMasterUrl, authenticationProvider)
        {
            // Parameter checks.
            if (string.IsNullOrEmpty(customerMasterUrl))
            {
                // An empty URL is rejected the same way as a null one, even though the exception
                // type names only null.
                throw new ArgumentNullException("customerMasterUrl");
            }

            if (authenticationProvider == null)
            {
                throw new ArgumentNullException("authenticationProvider");
            }

            this._authenticationProvider = authenticationProvider;

            if (performanceCollector == null)
            {
                // A null collector is replaced with NullPerformanceCollector, so every Track call
                // below can run without a null check.
                this.performanceCollector = new NullPerformanceCollector();
            }
            else
            {
                this.performanceCollector = performanceCollector;
            }
        }

        /// <summary>
        /// This method gets the person from the logged in user.
        /// </summary>
        /// <returns>The person.</returns>
        public async Task<Person> GetPerson()
        {
            Person person = await this.Get<Person>("/me/person").ConfigureAwait(false);
            return person;
        }

        /// <summary>
        /// This method updates a person.
        /// </summary>
        /// <param name="source">The client source updating the person.</param>
        /// <param name="brand">The brand associated from this update.</param>
        /// <param name="person">The updated person.</param>
        /// <returns>Returns the await-able task.</returns>
        public async Task UpdatePerson(DordatroEventSource source, string brand, Person person)
        {
            // Parameter checks.
            if (string.IsNullOrEmpty(brand))
            {
                throw new ArgumentNullException("brand");
            }

            if (person == null)
            {
                throw new ArgumentNullException("person");
            }

            // Serialize.
            string serializedPerson = JsonConvert.SerializeObject(person);

            // Build call.
            Stopwatch updateStopwatch = Stopwatch.StartNew();
            // Both source and brand go into the path without escaping, so they must be valid URL
            // path segments.
            await this.Put(string.Format("/me/person/source/{0}/brand/{1}", source.ToString(), brand), urlParameters: null, jsonContent: serializedPerson).ConfigureAwait(false);
            // The stopwatch is stopped before Track runs, so the collector's own work is not
            // counted. If Put throws, this line and Track are skipped, and failed calls are never
            // reported.
            updateStopwatch.Stop();
            // The route template is reported instead of the formatted URL, so timings for every
            // source and brand are grouped under one key.
            await this.performanceCollector.Track("PUT", "/me/person/source/{source}/brand/{brand}", updateStopwatch.Elapsed);
        }

        /// <summary>
        /// This method adds mobile app (IDFDA/Advertising ID) ids to a personal profile.
        /// </summary>
        /// <remarks>This method is designed to be called after setting SetOptout for email OR push.</remarks>
        /// <param name="brand">The brand of the source generating the optout change.</param>
        /// <param name="mobileApp">The app-level identifiers to add to the profile.</param>
        /// <returns>Returns the await-able task.</returns>
        public async Task UpdateMobileContactIds(string brand, MobileApp mobileApp)
        {
            // Parameter checks.
            if (string.IsNullOrEmpty(brand))
            {
                throw new ArgumentNullException("brand");
            }

            if (mobileApp == null)
            {
                throw new ArgumentNullException("mobileApp");
            }

            // Serialize.
            string serializedMobileApp = JsonConvert.SerializeObject(mobileApp);

            // Build call.
            Stopwatch updateStopwatch = Stopwatch.StartNew();
            // The source segment is fixed to "mobile", unlike UpdatePerson, where the caller
            // chooses it.
            await this.Put(string.Format("/me/person/source/mobile/brand/{0}", brand), urlParameters: null, jsonContent: serializedMobileApp).ConfigureAwait(false);
            updateStopwatch.Stop();
            await this.performanceCollector.Track("PUT", "/me/person/source/mobile/brand/{brand}", updateStopwatch.Elapsed);
        }

        /// <summary>
        /// This method sends a custom event summarizing actions taken in the web app's UI.
        /// </summary>
        /// <param name="dordatroEvent">The Dordatro event to track.</param>
        /// <returns>The await-able task.</returns>
        public async Task SendEvent(DordatroEvent dordatroEvent)
        {
            // Parameter checks.
            if(dordatroEvent == null)
            {
                throw new ArgumentNullException("dordatroEvent");
            }

            if(dordatroEvent.EventData == null)
            {
                // A null EventData is replaced so it serializes as {} instead of null. This
                // changes the caller's object, because dordatroEvent is not copied.
                dordatroEvent.EventData = new Object();
            }

            // Serialize.
            string serializedEvent = JsonConvert.SerializeObject(dordatroEvent);

            // Build call.
            await this.Post<object>("/event", serializedEvent).ConfigureAwait(false);
        }

        /// <summary>
        /// This method gets the current optout status for a user (from email, push, etc).
        /// </summary>
        /// <returns>
        /// The list of optout statuses.
        /// </returns>
        public async Task<IEnumerable<Optout>> GetOptouts()
        {
            string resource = "/me/optout";
            Stopwatch getOptoutStopwatch = Stopwatch.StartNew();
            // resource is used both for the call and for Track, so the reported route always
            // matches the one requested.
            var result = await this.Get<IEnumerable<Optout>>(resource).ConfigureAwait(false);
            getOptoutStopwatch.Stop();
            await this.performanceCollector.Track("GET", resource, getOptoutStopwatch.Elapsed);

            return result;
        }

        /// <summary>
        /// This method sets an optout status (from email, push, etc).
        /// </summary>
        /// <param name="media">The media for which to set the status.</param>
        /// <returns>The await-able task.</returns>
        public async Task SetOptout(Media media)
        {
            // The media value travels in the path, so the body is just an empty JSON object.
            string serializedOptout = "{}";
            Stopwatch setOptoutStopwatch = Stopwatch.StartNew();
            await this.Post<object>(string.Format("/me/optout/media/{0}", media.ToString()), serializedOptout).ConfigureAwait(false);
            setOptoutStopwatch.Stop();
            // The same route template as RemoveOptout is reported; only the HTTP verb tells the
            // two apart in the metrics.
            await this.performanceCollector.Track("POST", "/me/optout/media/{media}", setOptoutStopwatch.Elapsed);
        }

        /// <summary>
        /// This method removes an optout status (from email, push, etc).
        /// </summary>
        /// <param name="media">The media for which to remove the status.</param>
        /// <returns>The await-able task.</returns>
        public async Task RemoveOptout(Media media)
        {
            Stopwatch setOptoutStopwatch = Stopwatch.StartNew();
            // The media value is formatted with ToString into the path, the same as SetOptout, so
            // both calls address the same resource.
            await this.Delete(string.Format("/me/optout/media/{0}", media.ToString())).ConfigureAwait(false);
            setOptoutStopwatch.Stop();
            await this.performanceCollector.Track("DELETE", "/me/optout/media/{media}", setOptoutStopwatch.Elapsed);
        }

        /// <summary>
        /// This method changes a user's password. No deauthentication is done.
        /// </summary>
        /// <param name="changePasswordModel">The model that contains old and new passwords.</param>
        /// <returns>The await-able task.</returns>
        public async Task ChangePassword(ChangePasswordModel changePasswordModel)
        {
            if (changePasswordModel == null)
            {
                throw new ArgumentNullException("changePasswordModel");
            }

            // Serialize.
            string serializedChangePasswordModel = JsonConvert.SerializeObject(changePasswordModel);

            // Build call.
            Stopwatch changePasswordStopwatch = Stopwatch.StartNew();
            // The old and new passwords travel only in the serialized body. This class does not
            // sign out or refresh tokens afterwards.
            await this.Post<object>("/me/login/password/change", serializedChangePasswordModel).ConfigureAwait(false);
            changePasswordStopwatch.Stop();
            await this.performanceCollector.Track("POST", "/me/login/password/change", changePasswordStopwatch.Elapsed);
        }

        /// <summary>
        /// This method gets the current hobbies for a user.
        /// </summary>
        /// <returns>
        /// The list of hobbies.
        /// </returns>
        public async Task<IEnumerable<Hobby>> GetHobbies()
        {
            string resource = "/me/hobby";
            Stopwatch getHobbiesStopwatch = Stopwatch.StartNew();
            IEnumerable<Hobby> hobbies = await this.Get<IEnumerable<Hobby>>(resource).ConfigureAwait(false);
            getHobbiesStopwatch.Stop();
            await this.performanceCollector.Track("GET", resource, getHobbiesStopwatch.Elapsed);

            return hobbies;
        }

        /// <summary>
        /// This method sets the user's hobbies. Takes hobby ids.
        /// </summary>
        /// <param name="hobbyIds">A list of hobby ids.</param>
        /// <returns>The await-able task.</returns>
        public async Task SetHobbies(IEnumerable<string> hobbyIds)
        {
            if (hobbyIds == null)
            {
                throw new ArgumentNullException("hobbyIds");
            }

            // The route has no placeholders, so the same string serves as both the request path
            // and the metric key.
            string resource = "/me/person/hobbies";

            // Serialize.
            string serializedHobbyIds = JsonConvert.SerializeObject(hobbyIds);

            // Build call.
            Stopwatch updateStopwatch = Stopwatch.StartNew();
            await this.Put(resource, urlParameters: null, jsonContent: serializedHobbyIds).ConfigureAwait(false);
            updateStopwatch.Stop();
            await this.performanceCollector.Track("PUT", resource, updateStopwatch.Elapsed);
        }
    }
}
