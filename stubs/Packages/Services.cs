// Stand-ins for Microsoft.AppCenter (analytics and crash reports, which need their service) and
// Yammer.API (the address of Yammer's sign-in page).
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Nothing is sent anywhere.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}

namespace Yammer.API
{
    /// <summary>
    /// The address of Yammer's sign-in page for this app: the service's address is the setting
    /// YAMMER_URL, which the device points at this machine.
    /// </summary>
    public class OAuthClientInfo
    {
        public OAuthClientInfo(string clientId, Uri redirectUri)
        {
            var service = ServiceUri ?? throw new InvalidOperationException("YAMMER_URL is not set");
            TargetUri = new Uri(service, $"dialog/oauth?client_id={Uri.EscapeDataString(clientId ?? "")}&redirect_uri={Uri.EscapeDataString(redirectUri.ToString())}&response_type=token");
        }

        public static Uri ServiceUri { get; set; } = Environment.GetEnvironmentVariable("YAMMER_URL") is string url ? new Uri(url.TrimEnd('/') + "/") : null;

        public Uri TargetUri { get; }
    }
}
