/*
 * Exercises the app's service clients directly over HTTP against a local test server, with no
 * phone screens involved. Each test builds a service from a URL in the shared Configuration and an
 * OAuth2 provider from ServerFixture. That provider is Client() for calls on the app's own grant,
 * Member() for the default member, or NewMember() for a freshly signed-up member that no other
 * test touches. Tests that spend points, create vouchers or register to games use fresh members,
 * because they rely on a starting balance of 100 points and on empty voucher and registration
 * lists.
 */
using Dordatro.Mobile;
using Dordatro.Mobile.Contents;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Donations;
using Dordatro.Mobile.Games;
using Dordatro.Mobile.Loyalty;
using Dordatro.Mobile.MallShops;
using Dordatro.Mobile.Mobile;
using Dordatro.Mobile.Receipts;
using Xunit;

namespace Tests
{
    /// <summary>003's own clients against the server stand-in.</summary>
    public class BackEndClientTests
    {
        private static Configuration Config => Configuration.Instance;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and no test
        /// depends on another having started the server.
        /// </summary>
        public BackEndClientTests() => ServerFixture.EnsureStarted();

        /// <summary>
        /// Keeps only the new member's authentication provider, since the tests in this class never
        /// need its login name.
        /// </summary>
        private static async Task<OAuth2UsernamePasswordAuthenticationProvider> NewMember() => (await ServerFixture.NewMember()).Provider;

        [Fact]
        public async Task TokenGrants_ClientReachesSdkRoutesAndMemberReachesHisOwn()
        {
            // The client grant reaches organization-level routes but is refused on the member-only
            // person route, and the refusal surfaces as VeldetixAPIErrorException.
            var client = ServerFixture.Client();
            Assert.Equal("Club Fidélité", (await new CustomerMasterService(Config.CustomerMasterUrl, client, null).GetOrganization()).Name);
            await Assert.ThrowsAsync<VeldetixAPIErrorException>(() => new EndUserCustomerMasterService(Config.CustomerMasterUrl, client, null).GetPerson());

            // A member login holds a refresh token after its first call, which the refresh test
            // below reuses to restore a session without the password.
            var member = ServerFixture.Member();
            Assert.Equal("Camille", (await new EndUserCustomerMasterService(Config.CustomerMasterUrl, member, null).GetPerson()).FirstName);
            Assert.False(string.IsNullOrEmpty(member.RefreshToken));
        }

        [Fact]
        public async Task Requests_SendTheirHeadersOnceAndEventsDatedTheSameInAnyCulture()
        {
            // A fresh member keeps these header and event calls independent of whatever other
            // tests did to the shared default member.
            var member = await NewMember();
            var service = new EndUserCustomerMasterService(Config.CustomerMasterUrl, member, null);
            // The current culture is process-wide, so it is saved here and restored in finally
            // before any other test formats dates through it.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // fi-FI writes dates and times with dots, so an event date built with
            // culture-dependent formatting would fail the fixed slash-and-colon pattern below.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");
            try
            {
                var checkin = DordatroEventFactory.CreateEventFromType(DordatroEventSource.Mobile, DordatroEventTypes.StoreCheckin, Config.Brand, (await service.GetPerson()).Id);
                Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", checkin.EventDate);
                // The same event is sent twice so that, if each request added its headers to the
                // shared client, the header collections checked below would hold duplicates.
                await service.SendEvent(checkin);
                await service.SendEvent(checkin);
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }

            // The HttpClient is private to HttpServiceBase, so reflection reads its default
            // headers; Assert.Single fails if Accept or Accept-Encoding was added more than once
            // during the two sends above.
            var headers = ((HttpClient)typeof(HttpServiceBase).GetField("httpClient", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(service)).DefaultRequestHeaders;
            Assert.Equal("application/json", Assert.Single(headers.Accept).MediaType);
            Assert.Equal("gzip", Assert.Single(headers.AcceptEncoding).Value);
        }

        [Fact]
        public async Task WrongPassword_FailsAsInvalidGrant()
        {
            // A wrong password reaches the token endpoint and comes back as an OAuth2 error whose
            // code the exception exposes.
            var error = await Assert.ThrowsAsync<OAuth2AuthenticationException>(() => ServerFixture.Member(password: "Wrong1234").GetAuthentiticationToken());
            Assert.Equal("invalid_grant", error.Error);
        }

        [Fact]
        public async Task RefreshToken_YieldsANewAccessTokenAndABadOneIsRefused()
        {
            var login = ServerFixture.Member();
            await login.GetAuthentiticationToken();
            // This provider is built from the refresh token alone, with no login or password, so
            // getting a token and then the member's profile shows the refresh grant works.
            var restored = new OAuth2UsernamePasswordAuthenticationProvider(Config.OAuthUrl, Config.ClientId, Config.ClientSecret, login.RefreshToken);
            Assert.False(string.IsNullOrEmpty(await restored.GetAuthentiticationToken()));
            Assert.Equal("Camille", (await new EndUserCustomerMasterService(Config.CustomerMasterUrl, restored, null).GetPerson()).FirstName);

            // Appending one character makes the refresh token unknown to the server, which must
            // answer invalid_grant instead of issuing a new token.
            var forged = new OAuth2UsernamePasswordAuthenticationProvider(Config.OAuthUrl, Config.ClientId, Config.ClientSecret, login.RefreshToken + "x");
            Assert.Equal("invalid_grant", (await Assert.ThrowsAsync<OAuth2AuthenticationException>(() => forged.GetAuthentiticationToken())).Error);
        }

        [Fact]
        public async Task CustomerMaster_SignUpProfileHobbiesOptoutsAndPassword()
        {
            var member = await NewMember();
            var service = new EndUserCustomerMasterService(Config.CustomerMasterUrl, member, null);
            var person = await service.GetPerson();
            // A new member starts with 100 points and a preset store; the game and voucher tests
            // compute their expected balances from this starting figure.
            Assert.Equal(("Léa", "PARIS02", 100d), (person.FirstName, person.Store.StoreReferenceCode, person.Loyalty.Points));

            person.City = "Nantes";
            await service.UpdatePerson(DordatroEventSource.Mobile, Config.Brand, person);
            await service.SetHobbies(new[] { "cuisine" });
            await service.SetOptout(Media.Email);
            person = await service.GetPerson();
            Assert.Equal("Nantes", person.City);
            Assert.Equal(new[] { "cuisine" }, person.Hobbies);
            // An email opt-out is listed against the member's address as its means of contact, and
            // removing it leaves the list empty.
            Assert.Equal(person.Email, Assert.Single(await service.GetOptouts()).MeanOfContact);
            await service.RemoveOptout(Media.Email);
            Assert.Empty(await service.GetOptouts());

            // GetAuthentiticationToken throws if the server refuses the login, so a normal return
            // here proves the new password was taken.
            await service.ChangePassword(new ChangePasswordModel { OldPassword = "Secret123", Password = "Changed123", ConfirmPassword = "Changed123" });
            await ServerFixture.Member(person.Email, "Changed123").GetAuthentiticationToken();
        }

        [Fact]
        public async Task SignUp_RefusesATakenLoginAndAWeakPasswordField()
        {
            // The sign-up reuses the default member's login and a short password, so the server
            // reports two field errors in one answer.
            var signUp = new VeldetixSignUpInformation();
            signUp.ExternalId.Login = "demo@example.com";
            signUp.ExternalId.Password = "weak";
            signUp.AdditionalData["firstName"] = "Léa";
            signUp.AdditionalData["lastName"] = "Roux";
            signUp.AdditionalData["email"] = "demo@example.com";
            var error = await Assert.ThrowsAsync<VeldetixAPIErrorException>(() => new LoyaltyService(Config.LoyaltyUrl, ServerFixture.Client(), null).SignUp(signUp));
            // The messages come back login first, and the first one carries the server's own text
            // for a taken login.
            Assert.Equal(new[] { "ExternalId.Login", "ExternalId.Password" }, error.APIError.Messages.Select(m => m.Field));
            Assert.Equal("The login already exists", error.APIError.Messages.First().Message);
        }

        [Fact]
        public async Task Loyalty_VoucherFromAnOfferCostsItsPoints()
        {
            var service = new EndUserLoyaltyService(Config.LoyaltyUrl, await NewMember(), null);
            Assert.Equal(LoyaltyUnitType.Points, (await service.GetLoyaltyProgram()).UnitType);
            Assert.NotEmpty(await service.GetRules());
            var offer = (await service.GetOffers()).Single(o => o.Id == "offer-coffee");

            var voucher = await service.CreateVoucher(offer.Id);

            // The server issues 13-character codes, the length the app's voucher screen needs to
            // draw an EAN-13 barcode.
            Assert.Equal(13, voucher.Code.Length);
            Assert.Equal(VoucherStatus.Available, Assert.Single(await service.GetAvailableVouchers()).Status);
            var spent = Assert.Single(await service.GetTransactions());
            // The single transaction is the debit for this voucher, so its count is the offer's
            // minimum points negated; an offer of 50 points gives -50.
            Assert.Equal(-(decimal)offer.Converter.MinimumPoint, spent.Count);
        }

        [Fact]
        public async Task ApiError_ReachesTheCallerWithTheServersMessage()
        {
            var service = new EndUserLoyaltyService(Config.LoyaltyUrl, await NewMember(), null);
            // This offer costs more than a new member's 100 points, so the server refuses it and
            // its message reaches the caller through APIError.
            var error = await Assert.ThrowsAsync<VeldetixAPIErrorException>(() => service.CreateVoucher("offer-trip"));
            Assert.Equal("Your balance is too low", error.APIError.Message);
            // A refused creation must not leave a voucher behind.
            Assert.Empty(await service.GetAvailableVouchers());
        }

        [Fact]
        public async Task Games_RegistrationCostsTheBetAndEndedSessionsHaveWinners()
        {
            var member = await NewMember();
            var games = new EndUserGamesService(Config.GamesUrl, member, null);
            var session = (await games.GetActiveGameSessions()).Single(s => s.Id == "game-bike");

            await games.RegisterToSession(session.Id);

            Assert.Equal(session.Id, Assert.Single(await games.GetSessionRegistrations()).Id);
            var person = await new EndUserCustomerMasterService(Config.CustomerMasterUrl, member, null).GetPerson();
            // Registering spends the bet from the starting 100 points; a 20-unit bet leaves 80,
            // the balance the phone game test expects.
            Assert.Equal(100 - session.Mode.Bet.Units, person.Loyalty.Points);
            // Ended sessions and the default member's wins are not produced by this registration;
            // the test only checks that one ended session lists winners and that the default
            // member has exactly one win.
            Assert.NotEmpty(Assert.Single(await games.GetEndedGameSessions()).Winners);
            Assert.Single(await new EndUserGamesService(Config.GamesUrl, ServerFixture.Member(), null).GetWins());
        }

        [Fact]
        public async Task Donations_DonationAddsToTheEndowmentAndRefusesPastTheBalance()
        {
            var donations = new EndUserDonationsService(Config.CharityUrl, await NewMember(), null);

            // This mode takes the whole starting balance and adds 1.0 to the member's endowment,
            // matching the phone test where 100 points give 1 €.
            await donations.Donate("charity-1", "mode-1");

            Assert.Equal(1.0, (await donations.GetCharity("charity-1")).MyTotalEndowment);
            // A second gift in the same mode is refused because the first one left no points.
            await Assert.ThrowsAsync<VeldetixAPIErrorException>(() => donations.Donate("charity-1", "mode-1"));
        }

        [Fact]
        public async Task MallShops_NewsCarryTheirShopsNamesForAGuest()
        {
            // The client grant is enough here, since news with their shop names are served to
            // guests.
            var news = await new EndUserMallShopsService(Config.MallShopsUrl, ServerFixture.Client(), null).GetNewsWithMallShopsNames();
            Assert.Equal("Sportissimo", news.Single(n => n.Id == "news-1").MallShopName);
        }

        [Fact]
        public async Task Receipts_SentPictureWaitsForValidationAndASecondSendIsADuplicate()
        {
            var member = await NewMember();
            var receipts = new EndUserReceiptsService(Config.ReceiptsUrl, member, null);
            // Random bytes make the picture unique, so its first send cannot be taken for a
            // duplicate of a receipt from an earlier run.
            var picture = Guid.NewGuid().ToByteArray();

            // The send answers NotHandledYet, yet the stored receipt is later listed as
            // ToBeValidated; an identical second send is answered as Duplicated.
            Assert.Equal(ReceiptStatus.NotHandledYet, (await receipts.SendReceipt(picture)).Status);
            Assert.Equal(ReceiptStatus.Duplicated, (await receipts.SendReceipt(picture)).Status);

            // Exactly one receipt awaits validation, and its image id fetches the sent bytes back
            // from the contents service.
            var waiting = (await receipts.GetAllReceipts()).Single(r => r.Status == ReceiptStatus.ToBeValidated);
            Assert.Equal(picture, await new EndUserContentsService(Config.ContentsUrl, member, null).Get(waiting.ImageId));
        }

        [Fact]
        public async Task Installation_RegisteredOnceUpdatedByIdAndParametersServed()
        {
            // The installation and parameters services take a performance collector, given here as
            // a no-op one.
            var installations = new InstallationService(Config.MobileUrl, ServerFixture.Client(), new NullPerformanceCollector());
            var installationId = Guid.NewGuid().ToString();
            // Registering twice with the same installation id must return the same installation
            // and contact, even though its device token was updated in between.
            var first = await installations.RegisterNewInstallation("Branding", "1.0", "com.branding", "token-1", installationId, MobilePlatform.Android, "Europe/Paris");
            await installations.UpdateInstallation(first.Id, "token-2");
            var again = await installations.RegisterNewInstallation("Branding", "1.0", "com.branding", "token-3", installationId, MobilePlatform.Android, "Europe/Paris");
            Assert.Equal((first.Id, first.ContactId), (again.Id, again.ContactId));

            var parameters = await new ParametersValuesService(Config.MobileUrl, ServerFixture.Client(), new NullPerformanceCollector()).GetParameters();
            // Only the entry's presence is checked, not its value.
            Assert.Contains(parameters.List, p => p.Name == "allowReceiptsScan");
        }
    }
}
