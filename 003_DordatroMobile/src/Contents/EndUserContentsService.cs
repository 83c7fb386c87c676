using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
namespace Dordatro.Mobile.Contents
{
    /// <summary>
    /// Downloads content bytes over authenticated HTTP calls prepared by the base service.
    /// </summary>
    public class EndUserContentsService : HttpServiceBase
    {
        protected readonly IAuthenticationProvider _authenticationProvider;
        protected readonly IPerformanceCollector performanceCollector;
        public EndUserContentsService(string contentsUrl, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector)
            : base(contentsUrl, authenticationProvider)
        {
            if (string.IsNullOrEmpty(contentsUrl))
            {
                throw new ArgumentNullException(nameof(contentsUrl));
            }
            if (authenticationProvider == null)
            {
                throw new ArgumentNullException(nameof(authenticationProvider));
            }
            _authenticationProvider = authenticationProvider;
            // A missing collector is replaced with a NullPerformanceCollector, so the field is
            // never null.
            if (performanceCollector == null)
            {
                this.performanceCollector = new NullPerformanceCollector();
            }
            else
            {
                this.performanceCollector = performanceCollector;
            }
        }
        /// <summary>
        /// Returns the content's image bytes in display form at the fixed 800x600 format; an empty
        /// id is rejected before any request is sent.
        /// </summary>
        public async Task<byte[]> Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }
            //
            // Prepare parameters for the web service call.
            //
            var urlParameters = new Dictionary<string, object>();
            urlParameters.Add("action", "display");
            urlParameters.Add("format", "800x600");
            urlParameters.Add("id", id);
            return await GetBytes("/contents.bin", urlParameters).ConfigureAwait(false);
        }
        /// <summary>
        /// Takes a resource and optionally a set of parameters and creates  HTTP GET request. Before sending the
        /// request to the web service, the HTTP client is prepared by the base service. Once response is received
        /// from the web service and checked for errors, its content is returned as a byte array.
        /// </summary>
        /// <param name="resource">
        /// A resource path in the combination of a URL resource path and the base URL passed to the constructor
        /// </param>
        /// <param name="urlParameters">The parameters added to the request URL.</param>
        /// <returns>The content of the response</returns>
        protected virtual async Task<byte[]> GetBytes(string resource, Dictionary<string, object> urlParameters)
        {
            // The client from PrepareWebClient is disposed after each call, so no connection is
            // reused across requests.
            using (var httpClient = await PrepareWebClient().ConfigureAwait(false))
            {
                var url = PrepareUrl(resource, urlParameters);
                var responseMessage = await httpClient.GetAsync(url).ConfigureAwait (false);
                // Response errors are checked before the body is read, so an error response is
                // never returned as content bytes.
                await CreateVeldetixError(responseMessage);
                return await responseMessage.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
        }
    }
}
