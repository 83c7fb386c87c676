/*
 * Starts the back end once per test run and points the shared Configuration singleton at it. It
 * also supplies credential helpers and TestPhone, which gives each test a phone in its own
 * temporary home directory. EnsureStarted is called by each phone, by NewMember and by StartTests.
 * Besides starting the server, it rewrites the server URL and client settings, which undoes
 * RunUnreachable. Because that singleton is global and gets changed, the assembly turns off
 * parallel test runs.
 */
using Device;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Loyalty;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the server stand-in once for the whole run, on the app's default ServerUrl.</summary>
    public static class ServerFixture
    {
        public const string Url = "http://localhost:5080";

        /// <summary>
        /// Lazy runs Build and StartAsync only on first access. The factory is synchronous, so it
        /// blocks on StartAsync.
        /// </summary>
        private static readonly Lazy<WebApplication> server = new Lazy<WebApplication>(() =>
        {
            var app = Server.BackEnd.Build();
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        });

        public static void EnsureStarted()
        {
            // Reading Value forces the start on the first call.
            _ = server.Value;
            // Runs on every call, not only the first, so a later call restores settings changed by
            // RunUnreachable.
            Configuration.Instance.UseServer(Url);
            Configuration.Instance.ClientId = "branding-app";
            Configuration.Instance.ClientSecret = "branding-secret";
            Configuration.Instance.Brand = "Branding";
        }

        /// <summary>Signs up a new member (100 welcome points, password Secret123) and logs in as it.</summary>
        public static async Task<(string Login, OAuth2UsernamePasswordAuthenticationProvider Provider)> NewMember()
        {
            EnsureStarted();
            // The N-format GUID gives each call a login no earlier run has used.
            var login = $"user{Guid.NewGuid():N}@example.com";
            var signUp = new VeldetixSignUpInformation();
            signUp.ExternalId.Login = login;
            signUp.ExternalId.Password = "Secret123";
            signUp.AdditionalData["firstName"] = "Léa";
            signUp.AdditionalData["lastName"] = "Roux";
            signUp.AdditionalData["email"] = login;
            signUp.AdditionalData["mobile"] = "0611223344";
            signUp.AdditionalData["store"] = "PARIS02";
            // Sign-up is authorised with the client credentials, since the member has no account
            // yet.
            await new LoyaltyService(Configuration.Instance.LoyaltyUrl, Client(), null).SignUp(signUp);
            return (login, Member(login, "Secret123"));
        }

        public static IAuthenticationProvider Client() =>
            new OAuth2AuthenticationProvider(Configuration.Instance.OAuthUrl, Configuration.Instance.ClientId, Configuration.Instance.ClientSecret);

        /// <summary>
        /// The defaults are the demo account that the news and shop tests log in with.
        /// </summary>
        public static OAuth2UsernamePasswordAuthenticationProvider Member(string username = "demo@example.com", string password = "Demo1234") =>
            new OAuth2UsernamePasswordAuthenticationProvider(Configuration.Instance.OAuthUrl, Configuration.Instance.ClientId, Configuration.Instance.ClientSecret, username, password);
    }

    /// <summary>A freshly installed phone, its welcome tour already seen unless told otherwise.</summary>
    public sealed class TestPhone : IDisposable
    {
        /// <summary>
        /// Document("x") is only used to get the Documents folder path. The tour flag is written
        /// before the Phone is built, so its Start skips the tour.
        /// </summary>
        public TestPhone(bool tourSeen = true)
        {
            ServerFixture.EnsureStarted();
            Directory.CreateDirectory(Path.GetDirectoryName(Document("x")));
            if (tourSeen)
                File.WriteAllText(Document("welcometour"), "true");
            Phone = new Phone(Home);
        }

        /// <summary>
        /// This initializer runs before the constructor body, so Home is set when the body uses it.
        /// </summary>
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "branding-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Replaced by Restart. Callers must not keep an old reference.
        /// </summary>
        public Phone Phone { get; private set; }

        public string Document(string name) => Path.Combine(Home, "Documents", name);

        /// <summary>Runs the commands in turn and returns the last screen.</summary>
        public string Run(params string[] commands)
        {
            // Stays null when no commands are given.
            string screen = null;
            foreach (var command in commands)
                screen = Phone.Run(command);
            return screen;
        }

        /// <summary>Runs the commands while the back end is out of reach, as on a network failure.</summary>
        public string RunUnreachable(params string[] commands)
        {
            // Points every service at another address. The finally block calls EnsureStarted to
            // restore the running server even if a command throws.
            Configuration.Instance.UseServer("http://localhost:1");
            try
            {
                return Run(commands);
            }
            finally
            {
                ServerFixture.EnsureStarted();
            }
        }

        public string LogIn(string login, string password = "Secret123")
        {
            // Starts the app first, so this is meant for a phone that has not started yet. The
            // default password matches NewMember.
            Phone.Start();
            return Run("tap Se connecter", "answer Se connecter", $"type ConnectionView_Username_Entry {login}", $"type ConnectionView_Password_Entry {password}", "tap ConnectionView_Connect_button");
        }

        /// <summary>Quits the app and starts it again on the same phone.</summary>
        public string Restart()
        {
            // A new Phone on the same Home keeps the files under Documents, so saved flags and
            // caches carry over.
            Phone = new Phone(Home);
            return Phone.Start();
        }

        public void Dispose() => Directory.Delete(Home, true);
    }
}
