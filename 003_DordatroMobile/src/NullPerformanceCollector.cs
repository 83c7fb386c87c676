/*
 * Implements IPerformanceCollector by discarding each tracked request and returning an already
 * completed task.
 */
using System;
using System.Threading.Tasks;

namespace Dordatro.Mobile
{
    public class NullPerformanceCollector : IPerformanceCollector
    {
        public Task Track(string verb, string url, TimeSpan duration)
        {
            return Task.FromResult<object>(null);
        }
    }
}
