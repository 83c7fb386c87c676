/*
 * Checks the app's loyalty screens on a TestPhone: home, card, history, vouchers, offers, voucher
 * creation and a money-based programme. Read-only checks log in with existing demo accounts. Tests
 * that spend points or change the profile use a fresh member from ServerFixture, whose 100 points
 * decide which offers are affordable. Results are compared with what EndUserLoyaltyService and
 * EndUserCustomerMasterService return for that member. Failure paths use RunUnreachable or turn
 * off the fake connectivity, then expect a toast or a screen with no loading indicator left and no
 * crash.
 */
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Loyalty;
using Plugin.Connectivity;
using Xunit;

namespace Tests
{
    /// <summary>The member's loyalty jobs, as a user does them on the phone.</summary>
    public class LoyaltyTests
    {
        private static Configuration Config => Configuration.Instance;

        [Fact]
        public void Home_ShowsTheBalanceShortcutsVouchersOffersGamesAndNews()
        {
            using var phone = new TestPhone();

            // LogIn returns the home screen text; each entry below must appear in it, with the
            // balance and offer prices on lines of their own.
            var screen = phone.LogIn("demo@example.com", "Demo1234");

            foreach (var shown in new[] { "420\npoints", "Voir ma carte", "Mes bons et offres", "Obtenir ce coupon\n50\nUn café offert", "Pas assez de points\n5000", "Places de cinéma", "Atelier cuisine" })
                Assert.Contains(shown, screen);
            Assert.Contains("[Mes bons]", phone.Run("tap menu"));
        }

        [Fact]
        public async Task Card_ShowsThePhysicalCardBeforeTheVirtualOne()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            var virtualCard = (await new EndUserCustomerMasterService(Config.CustomerMasterUrl, provider, null).GetPerson()).Loyalty.VirtualCardNumber;
            // Before any physical card is set, the card screen draws the member's virtual card
            // number as an EAN-13 barcode.
            Assert.Contains($"(barcode EAN_13: {virtualCard})", phone.Run("tap Voir ma carte"));

            // A leading 3 followed by 11 fast-changing digits of the tick count, so repeated runs
            // are unlikely to enter a card number already used.
            var card = "3" + DateTime.UtcNow.Ticks.ToString().Substring(7, 11);
            phone.Run("back", "tap menu", "tap Mon profil", $"type Numéro de carte {card}", "tap Valider", "back");

            // Once a physical card is entered in the profile, it replaces the virtual one on the
            // card screen.
            Assert.Contains($"(barcode EAN_13: {card})", phone.Run("tap Voir ma carte"));
        }

        [Fact]
        public async Task History_ListsTheServersTransactionsWithTheBalancesUnitAndOpensOffline()
        {
            var (login, provider) = await ServerFixture.NewMember();
            // The voucher is created through the service before login, so the home screen opens at
            // 100 - 50 = 50 points.
            await new EndUserLoyaltyService(Config.LoyaltyUrl, provider, null).CreateVoucher("offer-coffee");
            using var phone = new TestPhone();
            phone.LogIn(login);

            // Tapping the balance opens the transaction history.
            var screen = phone.Run("tap 50");

            Assert.Contains("Bon : Un café offert", screen);
            // The balance is shown with the programme's unit, points here.
            Assert.Contains("Vous avez\n50\npoints disponibles", screen);

            phone.Run("back");
            ((DeviceConnectivity)CrossConnectivity.Current).IsConnected = false;
            // Offline, the history still opens without a leftover loading indicator or a crash.
            screen = phone.Run("tap 50");
            Assert.Contains("Vous avez", screen);
            Assert.DoesNotContain("(loading", screen);
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void Vouchers_AreSortedIntoTheirTabsByStatusThenByEndDate()
        {
            using var phone = new TestPhone();
            phone.LogIn("demo@example.com", "Demo1234");

            var available = phone.Run("tap Tout voir");
            // Available vouchers must appear in this fixed order, coffee directly above the 5 €
            // one.
            Assert.Matches("- Un café offert[^\n]*\n *- Bon de 5 €", available);
            Assert.Contains("- Un café offert | Un café au comptoir. | À utiliser avant le", phone.Run("tap Utilisés"));
            Assert.Contains("- Bon de 5 €", phone.Run("tap Expirés"));
        }

        [Fact]
        public void UseVoucher_ShowsABarcodeOnlyForAThirteenDigitCode()
        {
            using (var phone = new TestPhone())
            {
                phone.LogIn("demo@example.com", "Demo1234");
                // The default member's coffee voucher has a 13-digit code, so it is drawn as an
                // EAN-13 barcode.
                Assert.Contains("(barcode EAN_13: 2000000000039)", phone.Run("tap Tout voir", "tap Un café offert"));
            }
            using (var phone = new TestPhone())
            {
                phone.LogIn("avantages@example.com", "Money1234");
                // This account's birthday voucher must be shown without any barcode.
                var screen = phone.Run("tap menu", "tap Mes avantages", "tap Utiliser mon bon");
                Assert.Contains("10 € pour votre anniversaire", screen);
                Assert.Contains("(no barcode)", screen);
            }
        }

        [Fact]
        public void Offers_AreListedCheapestFirst()
        {
            using var phone = new TestPhone();
            phone.LogIn("demo@example.com", "Demo1234");

            var screen = phone.Run("tap Tout voir", "tap Débloquer de nouveaux bons");

            // Offers are listed by rising cost, coffee first and the weekend last.
            Assert.Matches("- Un café offert[^\n]*\n *- Bon de 5 €[^\n]*\n *- Un week-end pour deux", screen);
        }

        [Fact]
        public async Task CreateVoucher_SpendsThePointsOnceConfirmedNeedsEnoughAndShowsAFailure()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            phone.Run("tap Voir ma carte", "back");
            // The 5 € voucher is beyond a new member's 100 points, so its create button is
            // disabled.
            Assert.Contains("[Créer mon bon] (disabled)", phone.Run("tap Bon de 5 €"));

            // Cancelling the confirmation must not create a voucher.
            phone.Run("back", "tap Un café offert", "tap Créer mon bon", "answer Annuler");
            Assert.Empty(await new EndUserLoyaltyService(Config.LoyaltyUrl, provider, null).GetAvailableVouchers());

            var screen = phone.Run("tap Créer mon bon", "answer Créer mon coupon");

            Assert.Contains("(toast: ✓ Votre coupon est maintenant disponible !)", screen);
            // The coffee costs 50 points, so the 100-point balance drops to 50.
            Assert.Contains("50\npoints", screen);
            var voucher = Assert.Single(await new EndUserLoyaltyService(Config.LoyaltyUrl, provider, null).GetAvailableVouchers());
            Assert.Equal(VoucherStatus.Available, voucher.Status);
            Assert.Contains("Un café offert\nUn café offert", phone.Run("screen"));

            phone.Run("tap Tout voir", "tap Débloquer de nouveaux bons");
            // A failed creation must end in the error toast rather than a stuck loading indicator.
            screen = phone.RunUnreachable("tap Un café offert", "tap Créer mon bon", "answer Créer mon coupon");
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", screen);
            Assert.DoesNotContain("(loading", screen);
        }

        [Fact]
        public void Advantages_OfAMoneyProgrammeListTheRulesAndTheMembersVouchers()
        {
            using var phone = new TestPhone();
            phone.LogIn("avantages@example.com", "Money1234");

            var screen = phone.Run("tap menu", "tap Mes avantages");

            // A money programme lists the member's vouchers with a use button, and tapping a rule
            // opens its description.
            Assert.Contains("Bon de 10 €\n[Utiliser mon bon]", screen);
            Assert.Contains("Chaque achat alimente votre cagnotte.", phone.Run("tap 5 % reversés sur votre cagnotte"));
        }
    }
}
