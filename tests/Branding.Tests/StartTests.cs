/*
 * Checks how the app starts on a phone. Tests build Phone directly on their own temporary home, so
 * they can decide which files exist before Start: the tour flag, and the feature-switch cache. The
 * constructor points the shared configuration at the local server. Dispose deletes the home
 * directory. The tests cover the first-start tour, a later start, an offline start, cache expiry
 * for feature switches, and the guest menu.
 */
using Branding;
using Device;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace Tests
{
    /// <summary>The app's start on the phone, through its launcher and MainActivity.</summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own home.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "branding-tests", Guid.NewGuid().ToString("N"));

        public StartTests() => ServerFixture.EnsureStarted();

        public void Dispose() => Directory.Delete(home, true);

        private string Document(string name) => Path.Combine(home, "Documents", name);

        [Fact]
        public void FirstStart_ShowsTheTourAndSkippingItLeadsToTheGuestHome()
        {
            // No tour flag is written, so the tour shows.
            var phone = new Phone(home);
            var screen = phone.Start();
            Assert.Contains("(page 1 of 3", screen);
            Assert.Contains("Bienvenue", screen);

            screen = phone.Run("tap Passer");

            Assert.Contains("== Accueil ==", screen);
            Assert.Contains("Gagnez un vélo", screen);
            Assert.Contains("Soldes sur les baskets", screen);
            Assert.IsType<BrandingPage>(Platform.Chain[0]);
            // Skipping the tour saves the flag that later starts check.
            Assert.Equal("true", File.ReadAllText(Document("welcometour")));
        }

        [Fact]
        public void LaterStart_GoesStraightToTheGuestHome()
        {
            // Phone has not run yet, so the Documents folder must be created here before the flag
            // is written.
            Directory.CreateDirectory(Path.GetDirectoryName(Document("welcometour")));
            File.WriteAllText(Document("welcometour"), "true");

            var screen = new Phone(home).Start();

            Assert.Contains("== Accueil ==", screen);
            Assert.DoesNotContain("Bienvenue", screen);
        }

        [Fact]
        public void OfflineStart_ShowsTheGuestHomeWithTheNetworkAlert()
        {
            // Connectivity is set to off before Start, so the start happens offline.
            var phone = new Phone(home);
            ((DeviceConnectivity)CrossConnectivity.Current).IsConnected = false;

            var screen = phone.Start();

            Assert.Contains("== Accueil ==", screen);
            Assert.Contains("[alert] Erreur réseau", screen);
        }

        /// <summary>
        /// Rows: no cache file, an unparsable file, a cache written one hour ago, and one written
        /// three hours ago. Only the one-hour cache is expected to be used instead of fetched.
        /// </summary>
        [Theory]
        [InlineData(null, true)]
        [InlineData("not json", true)]
        [InlineData("fresh", false)]
        [InlineData("stale", true)]
        public void FeatureSwitches_ComeFromTheServerAndAreKeptForTwoHours(string file, bool fetched)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Document("welcometour")));
            File.WriteAllText(Document("welcometour"), "true");
            // DateTime.MinValue marks the rows whose file content is the raw string itself rather
            // than dated JSON.
            var written = file == "fresh" || file == "stale" ? DateTime.UtcNow.AddHours(file == "fresh" ? -1 : -3) : DateTime.MinValue;
            // The dated cache sets allowGame to false, so a screen without the game banner shows
            // that the cache was used.
            if (file != null)
                File.WriteAllText(Document("featureflipping"), written == DateTime.MinValue ? file
                    : new JObject { ["LastUpdate"] = written, ["FeatureFlippings"] = new JArray(new JObject { ["Name"] = "allowGame", ["Value"] = false }) }.ToString());

            var screen = new Phone(home).Start();

            // Stale case: written three hours ago, which is past two hours, so the switches are
            // fetched again and the banner shows. Fresh case: one hour, so the cached false hides
            // it.
            Assert.Equal(fetched, screen.Contains("Gagnez un vélo"));
            var saved = JObject.Parse(File.ReadAllText(Document("featureflipping")));
            // A LastUpdate within the last minute shows the file was rewritten after a fetch. In
            // the fresh case it stays an hour old.
            Assert.Equal(fetched, (DateTime)saved["LastUpdate"] > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public void Menu_OffersTheGuestItsPagesOnly()
        {
            var phone = new Phone(home);
            phone.Start();
            phone.Run("tap Passer");

            var screen = phone.Run("tap menu");

            // Enabled items end their line. Disabled ones carry a " (disabled)" suffix.
            foreach (var open in new[] { "[Accueil]", "[Jeux]", "[Boutiques]", "[Dons]" })
                Assert.Contains(open + "\n", screen);
            foreach (var closed in new[] { "[Ma carte]", "[Actualités]", "[Mon profil]" })
                Assert.Contains(closed + " (disabled)", screen);
            Assert.Contains("== Jeux ==", phone.Run("tap Jeux"));
        }
    }
}
