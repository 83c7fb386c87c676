/*
 * Drives the app's in-store features on a TestPhone: sending and following receipt pictures,
 * sharing a selfie, store check-in, and the device installation with push notifications. Tests set
 * the fake device plugins reached through CrossMedia, CrossConnectivity and the Firebase instance,
 * then run tap and answer commands. They check both the returned screen text and what the server
 * stored for the member, read back with that member's provider. The Java locale, the time zone and
 * the push token are process-wide, so the tests that change them put them back in finally blocks.
 */
using Dordatro.Mobile;
using Dordatro.Mobile.Loyalty;
using Dordatro.Mobile.Receipts;
using Plugin.Connectivity;
using Plugin.Media;
using Xunit;

namespace Tests
{
    /// <summary>Receipts, selfie, check-in and push, as a user does them on the phone.</summary>
    public class InStoreTests
    {
        private static Configuration Config => Configuration.Instance;

        /// <summary>Gives the phone's camera and library a folder holding one new picture.</summary>
        private static void GivePhoto(TestPhone phone)
        {
            var folder = Path.Combine(phone.Home, "photos");
            Directory.CreateDirectory(folder);
            // Random bytes give a picture the server has not seen, so the first send of it is
            // never a duplicate.
            File.WriteAllBytes(Path.Combine(folder, "ticket.jpg"), Guid.NewGuid().ToByteArray());
            ((DeviceMedia)CrossMedia.Current).PhotoFolder = folder;
        }

        /// <summary>
        /// Returns only the labels of the member's loyalty transactions, which the selfie and
        /// check-in tests search for their event names.
        /// </summary>
        private static async Task<string[]> Transactions(OAuth2UsernamePasswordAuthenticationProvider provider) =>
            (await new EndUserLoyaltyService(Config.LoyaltyUrl, provider, null).GetTransactions()).Select(t => t.Label).ToArray();

        [Fact]
        public async Task AddReceipt_ALibraryPictureIsSentTheCameraOneIsADuplicateAndACancelledPickDoesNothing()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            GivePhoto(phone);
            // The receipts page's help is dismissed first so the list and its buttons can be
            // reached.
            phone.Run("tap menu", "tap Mes tickets", "tap J'ai compris !");

            ((DeviceMedia)CrossMedia.Current).CancelNext = true;
            // With the pick cancelled, the app stays on the receipts list with its first tab
            // selected.
            Assert.Contains("tabs: [En cours]*", phone.Run("tap Nouveaux tickets", "answer Choisir une photo"));

            ((DeviceConnectivity)CrossConnectivity.Current).IsConnected = false;
            // Offline, tapping the button leaves the preview and its button on screen.
            Assert.Contains("[Utiliser cette image]\n", phone.Run("tap Nouveaux tickets", "answer Choisir une photo", "tap Utiliser cette image"));
            ((DeviceConnectivity)CrossConnectivity.Current).IsConnected = true;
            var screen = phone.Run("tap Utiliser cette image");
            Assert.Contains("[alert] Ticket envoyé !", screen);
            // Until the server reads it, the new receipt is listed with an unknown store and its
            // scan date.
            Assert.Contains("- Inconnu | Scanné le", phone.Run("answer Terminer", "tap menu", "tap Mes tickets"));
            Assert.Equal(ReceiptStatus.ToBeValidated, Assert.Single(await new EndUserReceiptsService(Config.ReceiptsUrl, provider, null).GetAllReceipts()).Status);

            // The camera path returns the same folder picture, so the server flags it as a
            // duplicate of the one just sent.
            screen = phone.Run("tap Nouveaux tickets", "answer Nouveau ticket", "tap Utiliser cette image");
            Assert.Contains("[alert] Doublon: Ce ticket a déjà été scanné, désolé.", screen);
        }

        [Fact]
        public void FollowReceipts_HelpOnceThenTheThreeTabsAndAReceiptsPicture()
        {
            using var phone = new TestPhone();
            phone.LogIn("demo@example.com", "Demo1234");
            // The help screen is shown on the first visit only.
            Assert.Contains("[J'ai compris !]", phone.Run("tap menu", "tap Mes tickets"));

            var screen = phone.Run("tap J'ai compris !");
            Assert.Contains("tabs: [En cours]* [Validés] [Refusés]", screen);
            Assert.Contains("Magasin Lyon | Ticket du 05/12/2026 00:00 | 42,5 €", phone.Run("tap Validés"));
            Assert.Contains("- Inconnu | Pas de date détectée", phone.Run("tap Refusés"));
            Assert.Contains("(picture)", phone.Run("tap En cours", "tap Inconnu"));

            // After the help is acknowledged, a later visit goes straight to the tabs.
            Assert.DoesNotContain("[J'ai compris !]", phone.Run("back", "back", "tap menu", "tap Mes tickets"));
            phone.Run("back");
            screen = phone.RunUnreachable("tap menu", "tap Mes tickets");
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", screen);
            Assert.DoesNotContain("(loading", screen);
        }

        [Fact]
        public void FollowReceipts_AReceiptsDateAndTotalReadTheSameOnAnEnglishPhoneOutsideUtc()
        {
            // The default locale and the TZ variable are process-wide, so both are saved or
            // cleared in finally; ClearCachedData makes .NET read the changed time zone.
            var locale = Java.Util.Locale.Default;
            Java.Util.Locale.Default = new Java.Util.Locale("en_US");
            Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
            TimeZoneInfo.ClearCachedData();
            try
            {
                using var phone = new TestPhone();
                phone.LogIn("demo@example.com", "Demo1234");

                var screen = phone.Run("tap menu", "tap Mes tickets", "tap J'ai compris !", "tap Validés");

                // The expected midnight in 12-hour form and the decimal point show that only the
                // formatting follows the locale, while the Paris offset does not move the time the
                // French test shows as 00:00; \W accepts either a normal or a narrow space before
                // AM.
                Assert.Matches("Magasin Lyon \\| Ticket du 12/5/2026 12:00\\WAM \\| 42\\.5 €", screen);
            }
            finally
            {
                Java.Util.Locale.Default = locale;
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public async Task Selfie_SharedOnFacebookIsRecordedAndToasted()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            GivePhoto(phone);

            // Sharing the selfie through the share dialog records a SelfieShared event and shows a
            // success toast.
            Assert.Contains("(toast: ✓ Votre selfie a été partagé !)", phone.Run("tap menu", "tap Selfie", "tap button"));

            Assert.Contains("Événement : SelfieShared", await Transactions(provider));
            // The last photo passed to the share dialog must carry the brand's fixed caption.
            Assert.Equal("Installez l'App Priretro et récupérez 15 euros de bons d'achat !", Xamarin.Facebook.Share.Widget.ShareDialog.Shared.Last().Photos.Single().Caption);
        }

        [Fact]
        public async Task Checkin_IsRecordedAndConfirmedAndAFailureIsShown()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);

            // Check-in sends a StoreCheckin event, which then appears among the member's
            // transactions.
            Assert.Contains("[alert] Checkin !: Votre checkin a bien été enregistré !", phone.Run("tap menu", "tap Check-in", "tap button"));

            Assert.Contains("Événement : StoreCheckin", await Transactions(provider));
            phone.Run("answer ok", "back");
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", phone.RunUnreachable("tap menu", "tap Check-in", "tap button"));
            // A failed check-in must show the error toast without crashing the app.
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public async Task Installation_IsRegisteredOnceAChangedTokenUpdatedAndAPushNotifies()
        {
            var (login, _) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            // Logging in registers the device and saves the installation as JSON in the app's
            // documents, with the device's current push token.
            var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<Dordatro.Mobile.Mobile.MobileInstallation>(File.ReadAllText(phone.Document("installation.json")));
            Assert.Equal("fcm-token-device-0001", saved.DeviceToken);

            // The token is a static on the fake Firebase instance shared by every test, so it is
            // put back in finally.
            Firebase.Iid.FirebaseInstanceId.Instance.Token = "fcm-token-changed";
            try
            {
                // On restart the app sees the new token and updates the existing installation,
                // keeping its id.
                phone.Restart();
                var updated = Newtonsoft.Json.JsonConvert.DeserializeObject<Dordatro.Mobile.Mobile.MobileInstallation>(File.ReadAllText(phone.Document("installation.json")));
                Assert.Equal((saved.Id, "fcm-token-changed"), (updated.Id, updated.DeviceToken));
            }
            finally
            {
                Firebase.Iid.FirebaseInstanceId.Instance.Token = "fcm-token-device-0001";
            }

            // A push message is shown as a notification titled with the programme's name.
            Assert.Contains("(notification: Club Fidélité: Nouvelle offre !)", phone.Run("push Nouvelle offre !"));
        }
    }
}
