using System;
using System.Threading.Tasks;

namespace Branding
{
    /// <summary>Runs network operations only while the network is available; offline they are skipped.</summary>
    public static class NetworkManager
    {
        private static Func<bool> isNetworkAvailable = () => true;

        public static void Configure(Func<bool> networkAvailability)
        {
            isNetworkAvailable = networkAvailability ?? throw new ArgumentNullException(nameof(networkAvailability));
        }

        public static bool IsNetworkAvailable()
        {
            return isNetworkAvailable();
        }

        public static async Task ExecuteNetworkOperationIfPossible(Func<Task> operation)
        {
            if (IsNetworkAvailable())
                await operation();
        }

        /// <summary>Offline, the result is the type's default.</summary>
        public static async Task<T> ExecuteNetworkOperationIfPossible<T>(Func<Task<T>> operation)
        {
            return IsNetworkAvailable() ? await operation() : default(T);
        }
    }
}
