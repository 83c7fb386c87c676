using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Dordatro.Mobile
{
    /// <summary>
    /// Subclasses supply the base address and token source. Each verb adds headers, builds the
    /// address, sends the request, throws on an error status, and then deserializes the body if
    /// there is one.
    /// </summary>
    public abstract class HttpServiceBase
    {
        #region Fields

        /// <summary>
        /// One HttpClient per service instance, and its default headers are changed on every call.
        /// Concurrent calls on the same instance share that header state. It unzips the gzip
        /// bodies that it asks for.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip });
        private readonly JsonSerializer _serializer = new JsonSerializer();   

        private const string ContentType = "Content-Type";
        private const string Authorization = "Authorization";
        protected string _url;
        protected IAuthenticationProvider authenticationProvider;
        protected JsonSerializerSettings serializerSettings;

        #endregion

        #region Constructor

        /// <summary>
        /// Generic Http Service to communicate with Http REST Api
        /// </summary>
        /// <param name="url"></param>
        /// <param name="authenticationProvider"></param>
        public HttpServiceBase(string url, IAuthenticationProvider authenticationProvider)
            : this(url, authenticationProvider, null)
        { }

        public HttpServiceBase(string url, IAuthenticationProvider authenticationProvider, JsonSerializerSettings seralizerSettings)
        {
            // Both checks run before any field is set, so a failed constructor leaves no
            // half-built service.
            if (authenticationProvider == null)
                throw new ArgumentNullException(nameof(authenticationProvider));
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(nameof(url));
            
            _url = url;
            this.authenticationProvider = authenticationProvider;
            if (seralizerSettings != null)
                this.serializerSettings = seralizerSettings;
            else
            {
                // Default settings: camel-cased property names and enums written as their names.
                // They are used for VeldetixAPIError parsing, not for DeserializeResponse.
                this.serializerSettings = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                };
                this.serializerSettings.Converters.Add(new StringEnumConverter());
            }
        }
        #endregion

        #region Methodes
        
        /// <summary>
        ///  Get method request and response processing.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="urlParameters">Url parameters to add after action name. e.g. "?id=22"</param>
        /// <typeparam name="T"></typeparam>
        /// <returns>Any object sent by the server.</returns>
        protected virtual async Task<T> Get<T>(string resource, Dictionary<string, object> urlParameters = null)
        {           
            try
            {
                await PrepareWebClient().ConfigureAwait(false);

                string url = PrepareUrl(resource, urlParameters);

                HttpResponseMessage response = await httpClient.GetAsync(url).ConfigureAwait(false);

                // This call has no ConfigureAwait(false), unlike the other verbs, so it resumes on
                // the captured context.
                await CreateVeldetixError(response);
               
                var result = await DeserializeResponse<T>(response);

                return result;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Post method use to authenticate.
        /// </summary>
        /// <param name="resource">Resource is "token"</param>
        /// <param name="formContent">Form to send.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected virtual async Task<T> Post<T>(string resource, Dictionary<string, string> formContent)
        {
            try
            {
                await PrepareWebClient().ConfigureAwait(false);

                string url = PrepareUrl(resource, null);

                // Form posts send application/x-www-form-urlencoded; formContent must not be null.
                HttpResponseMessage response = await httpClient.PostAsync(url, new FormUrlEncodedContent(formContent)).ConfigureAwait(false);

                await CreateVeldetixError(response).ConfigureAwait(false);

                var result = await DeserializeResponse<T>(response);

                return result;
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Post file.
        /// </summary>
        /// <param name="resource">Resource.</param>
        /// <param name="fieldName">Name of the form field.</param>
        /// <param name="fileContent">File content byte array.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="additionalParameters">Additional parameter Key Value.</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected virtual async Task<T> PostFile<T>(string resource, string fieldName, byte[] fileContent, string fileName, Dictionary<string, string> additionalParameters)
        {
            try
            {
                // The form is built before the token is fetched. A null fileContent or
                // additionalParameters fails here, before any request is sent.
                MultipartFormDataContent form = new MultipartFormDataContent();
                var file = new ByteArrayContent(fileContent);
                // fieldName is the multipart field the server reads the file from; fileName goes
                // into the part's Content-Disposition.
                form.Add(file, fieldName, fileName);

                foreach (var parameter in additionalParameters)
                {
                    form.Add(new StringContent(parameter.Value), parameter.Key);
                }                

                await PrepareWebClient().ConfigureAwait(false);

                string url = PrepareUrl(resource, null);

                HttpResponseMessage response = await httpClient.PostAsync(url, form).ConfigureAwait(false);

                await CreateVeldetixError(response).ConfigureAwait(false);

                return await DeserializeResponse<T>(response);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Post method to save entites.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="jsonContent"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected virtual async Task<T> Post<T>(string resource, string jsonContent)
        {
            try
            {
                // Empty counts as missing here, so "" throws ArgumentNullException just as null
                // does.
                if (string.IsNullOrEmpty(resource))
                    throw new ArgumentNullException("resource");
                
                if(string.IsNullOrEmpty(jsonContent))
                    throw new ArgumentNullException("jsonContent");

                await PrepareWebClient().ConfigureAwait(false);

                string url = PrepareUrl(resource, null);
                
                // Added once to the shared client's default headers, so this Accept value also goes
                // out with every later request of any kind.
                if (!httpClient.DefaultRequestHeaders.Accept.Contains(new MediaTypeWithQualityHeaderValue("application/json")))
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpResponseMessage response = await httpClient.PostAsync(url, new StringContent(jsonContent, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                await CreateVeldetixError(response).ConfigureAwait(false);
                
                return await DeserializeResponse<T>(response);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Put method to save entities.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="urlParameters">Url parameters to add after action name. e.g. "?id=22"</param>
        /// <param name="jsonContent"></param>
        /// <returns>It has no return because we respect De idempotence methode.</returns>
        protected virtual async Task Put(string resource, Dictionary<string, object> urlParameters, string jsonContent)
        {
            try
            {
                await PrepareWebClient().ConfigureAwait(false);

                string url = PrepareUrl(resource, urlParameters);

                // No null check on jsonContent, unlike the JSON Post.
                HttpResponseMessage response = await httpClient.PutAsync(url, new StringContent(jsonContent, Encoding.UTF8, "application/json")).ConfigureAwait(false);

                await CreateVeldetixError(response).ConfigureAwait(false);
            }
            catch (Exception ex) {throw ex; }
        }

        /// <summary>
        /// Http delete method.
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        protected virtual async Task Delete(string resource)
        {
            try
            {
                if (string.IsNullOrEmpty(resource))
                    throw new ArgumentNullException("resource");

                await PrepareWebClient().ConfigureAwait(false);

                string url = PrepareUrl(resource, null);
                
                HttpResponseMessage response = await httpClient.DeleteAsync(url).ConfigureAwait(false);

                await CreateVeldetixError(response).ConfigureAwait(false);
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Used to append url parameters to url.
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="urlParameters">Url parameters to add after action name. e.g. "?id=22"</param>
        /// <returns>An url prepared for the request.</returns>
        protected string PrepareUrl(string resource, Dictionary<string, object> urlParameters)
        {
            StringBuilder url = new StringBuilder(_url + resource);

            // With no parameters, no "?" is added and the address is _url + resource.
            if (urlParameters == null || urlParameters.Count == 0)
                return url.ToString();
            
            url.Append("?");

            foreach (var parm in urlParameters)
                url.AppendFormat("{0}={1}&", parm.Key, WebUtility.UrlEncode(parm.Value?.ToString()));
            // Drops the trailing "&" from the last pair, e.g. "a=1&b=2&" becomes "a=1&b=2".
            url.Remove(url.Length - 1, 1);

            return url.ToString();
        }
        /// <summary>
        /// Method that add common parameters to all client used in the library.
        /// </summary>
        /// <returns></returns>
        protected async Task<HttpClient> PrepareWebClient()
        {
            // Runs before every request so each call picks up the provider's current token.
            string token = await authenticationProvider.GetAuthentiticationToken().ConfigureAwait(false);

            // The header is replaced only when a token comes back; an empty token leaves whatever
            // Authorization value an earlier call set.
            if (!string.IsNullOrEmpty(token))
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue("Bearer", token);

            // DefaultRequestHeaders live on the shared client, so gzip is added to Accept-Encoding
            // once rather than on every call.
            if (!httpClient.DefaultRequestHeaders.AcceptEncoding.Contains(new StringWithQualityHeaderValue("gzip")))
                httpClient.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            return httpClient;
        }

        /// <summary>
        /// Method that throws an error when the response is not successful.
        /// </summary>
        /// <param name="httpResponseMessage"></param>
        /// <returns></returns>
        protected async Task CreateVeldetixError(HttpResponseMessage httpResponseMessage)
        {
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                // The body is read here as a string before any parsing, so a caller that catches
                // the exception cannot read the same content again.
                var responseText = await httpResponseMessage.Content.ReadAsStringAsync();

                VeldetixAPIError veldetixError = null;

                try
                {
                    // Any non-successful body that parses into VeldetixAPIError becomes a typed
                    // exception carrying the status code; parse failures are swallowed so the
                    // plain status check below still runs.
                    veldetixError = JsonConvert.DeserializeObject<VeldetixAPIError>(responseText, serializerSettings);
                }
                catch (Exception)
                {
                }

                if (veldetixError != null)
                    throw new VeldetixAPIErrorException(httpResponseMessage.StatusCode, veldetixError);
              
                // Reached only when the body did not parse or deserialized to null, for example an
                // empty body; this throws HttpRequestException for the failed status.
                httpResponseMessage.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        ///  Method to deserialize response body to an Object.
        /// </summary>
        /// <param name="response"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected async Task<T> DeserializeResponse<T>(HttpResponseMessage response)
        {
            // Reads with the shared _serializer, which is built with default settings, so
            // serializerSettings (camel case, string enums) does not apply to response bodies
            // here.
            using (Stream stream = await response.Content.ReadAsStreamAsync())
            using (StreamReader reader = new StreamReader(stream))
            using (JsonTextReader json = new JsonTextReader(reader))
                return _serializer.Deserialize<T>(json);
        }

        #endregion
    }
}
