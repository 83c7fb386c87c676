/*
 * Registers a device installation with a remote HTTP endpoint and later updates its push token.
 * Each call builds a MobileInstallation, serializes it to JSON with the base class's serializer
 * settings and sends it to the installation path. Each request is timed with a stopwatch, and the
 * verb, path and elapsed time go to the injected performance collector once the response arrives.
 * MobileInstallation is both the request body and the element type of the registration response
 * list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dordatro.Mobile.Mobile
{
    public class InstallationService : HttpServiceBase
    {
        /// <summary>
        /// Receives verb, path and elapsed time after each request; the constructor rejects null,
        /// so every Track call has a target.
        /// </summary>
        private readonly IPerformanceCollector performanceCollector;

        public InstallationService(string url, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) 
            : base(url, authenticationProvider)
        {
            if (performanceCollector == null)
                throw new ArgumentNullException(nameof(performanceCollector));

            this.performanceCollector = performanceCollector;
        }

        /// <summary>
        /// Only identifier, token and timezone must be non-empty; appName, appVersion and
        /// installationId may be null. The first element of the returned list is the result, so an
        /// empty list makes First throw InvalidOperationException.
        /// </summary>
        public async Task<MobileInstallation> RegisterNewInstallation(string appName, string appVersion, string appIdentifier, string deviceToken, string installationId, MobilePlatform platform, string timezone)
        {
            if (string.IsNullOrEmpty(appIdentifier))
                throw new ArgumentNullException(nameof(appIdentifier));
            if (string.IsNullOrEmpty(deviceToken))
                throw new ArgumentNullException(nameof(deviceToken));
            if (string.IsNullOrEmpty(timezone))
                throw new ArgumentNullException(nameof(timezone));

            var sdkVersion = typeof(InstallationService).GetTypeInfo().Assembly.GetName().Version.ToString();
            var installation = new MobileInstallation
            {
                AppName = appName,
                AppVersion = appVersion,
                DeviceType = platform,
                AppIdentifier = appIdentifier,
                Badge = false,
                DeviceToken = deviceToken,
                SDKVersion = sdkVersion,
                Timezone = timezone,
                InstallationId = installationId,
                Properties = "DEFAULT,contactId"
            };

            var content = JsonConvert.SerializeObject(installation, serializerSettings);
            // The stopwatch covers only the network call, not serialization; if Post throws, Track
            // is never reached, so failed requests are not recorded.
            var stopwatch = Stopwatch.StartNew();
            var result = await Post<ObjectList<MobileInstallation>>("/installation", content).ConfigureAwait(false);
            stopwatch.Stop();
            await this.performanceCollector.Track("POST", "/installation", stopwatch.Elapsed);

            return result.List.First();
        }

        public async Task UpdateInstallation(string id, string deviceToken)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");

            if (string.IsNullOrEmpty(deviceToken))
                throw new ArgumentNullException("deviceToken");

            // The id travels as a parameter keyed "id", separate from the JSON body.
            var parameters = new Dictionary<string, object>();
            parameters.Add("id", id);

            // Only DeviceToken is set; the other properties keep their defaults (null strings,
            // false Badge, default DeviceType) and are written as serializerSettings dictates.
            var installation = new MobileInstallation
            {
                DeviceToken = deviceToken
            };

            var content = JsonConvert.SerializeObject(installation, serializerSettings);

            var stopwatch = Stopwatch.StartNew();
            await Put("/installation", parameters, content).ConfigureAwait(false);
            stopwatch.Stop();
            await this.performanceCollector.Track("PUT", "/installation", stopwatch.Elapsed);
        }
    }

    /// <summary>
    /// Id and ContactId are not set by the service, so they are filled only when a response is
    /// deserialized into this type.
    /// </summary>
    public class MobileInstallation
    {
        public string Id { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public MobilePlatform DeviceType { get; set; }

        public string Timezone { get; set; }

        public string AppIdentifier { get; set; }

        public string InstallationId { get; set; }

        public string DeviceToken { get; set; }

        public string SDKVersion { get; set; }

        public bool Badge { get; set; }

        public string Properties { get; set; }

        public string ContactId { get; set; }
    }
}
