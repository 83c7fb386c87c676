/*
 * Fetches the full set of parameter values with one GET, times the call and reports its verb, path
 * and elapsed time to the injected performance collector. The response deserializes into
 * ObjectList of ParameterValue, the generic list wrapper that InstallationService also uses for
 * its registration response.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Dordatro.Mobile.Mobile
{
    public class ParametersValuesService : HttpServiceBase
    {
        private readonly IPerformanceCollector performanceCollector;

        public ParametersValuesService(string url, IAuthenticationProvider authenticationProvider, IPerformanceCollector performanceCollector) 
            : base(url, authenticationProvider)
        {
            if (performanceCollector == null)
                throw new ArgumentNullException(nameof(performanceCollector));

            this.performanceCollector = performanceCollector;
        }

        public async Task<ObjectList<ParameterValue>> GetParameters()
        {
            var stopwatch = Stopwatch.StartNew();
            // No query parameters are sent, and the wrapper is returned as received, so callers
            // read Size, Total and List themselves.
            var result = await Get<ObjectList<ParameterValue>>("/parametersvalues", null).ConfigureAwait(false);
            stopwatch.Stop();
            await this.performanceCollector.Track("GET", "/parametersvalues", stopwatch.Elapsed);
            return result;
        }
    }

    public class ParameterValue
    {
        /// <summary>
        /// Name of the parameter
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Value of the parameter
        /// </summary>
        public object Value { get; set; }
    }

    public class ObjectList<T>
    {
        /// <summary>
        /// Number of objects returned
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Approximate total number of objects
        /// </summary>
        public int? Total { get; set; }

        /// <summary>
        /// Objects found
        /// </summary>
        public System.Collections.Generic.IEnumerable<T> List { get; set; }
    }
}
