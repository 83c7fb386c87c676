/*
 * Contract for asynchronously recording how long a request verb and URL took.
 */
using System;
using System.Threading.Tasks;

namespace Dordatro.Mobile
{
    public interface IPerformanceCollector
    {
        Task Track(string verb, string url, TimeSpan duration);
    }
}
