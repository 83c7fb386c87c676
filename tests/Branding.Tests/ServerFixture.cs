using Dordatro.Mobile;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the server stand-in once for the whole run, on the app's default ServerUrl.</summary>
    public static class ServerFixture
    {
        public const string Url = "http://localhost:5080";

        private static readonly Lazy<WebApplication> server = new Lazy<WebApplication>(() =>
        {
            var app = Server.BackEnd.Build();
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        });

        public static void EnsureStarted()
        {
            _ = server.Value;
            Configuration.Instance.UseServer(Url);
            Configuration.Instance.ClientId = "branding-app";
            Configuration.Instance.ClientSecret = "branding-secret";
            Configuration.Instance.Brand = "Branding";
        }

        public static IAuthenticationProvider Client() =>
            new OAuth2AuthenticationProvider(Configuration.Instance.OAuthUrl, Configuration.Instance.ClientId, Configuration.Instance.ClientSecret);

        public static OAuth2UsernamePasswordAuthenticationProvider Member(string username = "demo@example.com", string password = "Demo1234") =>
            new OAuth2UsernamePasswordAuthenticationProvider(Configuration.Instance.OAuthUrl, Configuration.Instance.ClientId, Configuration.Instance.ClientSecret, username, password);
    }
}
