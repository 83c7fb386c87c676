/*
 * Drives the app's games and donation screens through a scripted TestPhone and checks what the
 * server recorded. Each test logs in as the default member, as a fresh member from
 * ServerFixture.NewMember, or stays a guest. It then sends text commands such as tap, answer, back
 * and open to Run, which returns the screen text the assertions search. Where a step spends
 * points, the result is read back through the end-user services with the member's provider, so the
 * screen and the server are checked against each other. A new member's 100 points decide which
 * bets and gifts are allowed.
 */
using System.Text.RegularExpressions;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Donations;
using Dordatro.Mobile.Games;
using Xunit;

namespace Tests
{
    /// <summary>Games and donations, as a user plays and gives on the phone.</summary>
    public class GamesAndCharityTests
    {
        private static Configuration Config => Configuration.Instance;

        [Fact]
        public void Games_AreListedForGuestsAndMarkedPlayedFromTheMembersRegistrations()
        {
            // Each TestPhone is disposed before the next is made, so the guest run and the member
            // run are separate phones.
            using (var phone = new TestPhone())
            {
                phone.Phone.Start();
                var games = phone.Run("tap menu", "tap Jeux");
                Assert.Contains("Gagnez un vélo", games);
                // Guests have no registrations, so no game is marked as already joined.
                Assert.DoesNotContain("Vous participez déjà", games);
            }
            using (var phone = new TestPhone())
            {
                phone.LogIn("demo@example.com", "Demo1234");
                // The default member is registered to the cinema game, and the marker may sit one
                // or two lines below the game's title.
                Assert.Matches("Places de cinéma\n(?:[^\n]*\n){1,2}Vous participez déjà", phone.Run("tap menu", "tap Jeux"));
            }
        }

        [Fact]
        public async Task PlayGame_AConfirmedBetRegistersAndSpendsWhileCancelDoesNothing()
        {
            // A fresh member starts with 100 points and no registrations, which the 20-point bet
            // and the empty list below rely on.
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            var screen = phone.Run("tap Gagnez un vélo", "tap Afficher les CGU complètes");
            // The terms button opens an external link rather than a page inside the app.
            Assert.Contains("(opened link: http://localhost:5080/games/terms)", screen);

            // Cancelling the confirmation must leave the server without any registration.
            phone.Run("tap Participer pour 20 points", "answer Annuler");
            var games = new EndUserGamesService(Config.GamesUrl, provider, null);
            Assert.Empty(await games.GetSessionRegistrations());

            screen = phone.Run("tap Participer pour 20 points", "answer Participer");

            Assert.Contains("Merci d'avoir joué !", screen);
            Assert.Equal("game-bike", Assert.Single(await games.GetSessionRegistrations()).Id);
            // Going back shows the balance after the bet, 100 - 20 = 80, just above the game's
            // title.
            Assert.Contains("Vous avez 80 points\nGAGNEZ UN VÉLO", phone.Run("back"));
            Assert.Contains("Vous participez déjà", phone.Run("screen"));
        }

        [Fact]
        public async Task PlayGame_ABetOverTheBalanceOrByAGuestIsDisabled()
        {
            var (login, _) = await ServerFixture.NewMember();
            using (var phone = new TestPhone())
            {
                phone.LogIn(login);
                // The television game's 150-point bet exceeds a new member's 100 points, so its
                // button is drawn disabled.
                Assert.Contains("[Participer pour 150 points] (disabled)", phone.Run("tap menu", "tap Jeux", "tap Une télévision"));
            }
            using (var phone = new TestPhone())
            {
                phone.Phone.Start();
                // A guest gets a disabled login prompt instead of the bet button.
                Assert.Contains("[Connectez-vous pour jouer !] (disabled)", phone.Run("tap Gagnez un vélo"));
            }
        }

        [Fact]
        public void Results_ShowTheEndedSessionsWinnersAndTheMembersWinsOrAFailure()
        {
            using var phone = new TestPhone();
            phone.LogIn("demo@example.com", "Demo1234");

            // The results tab pairs each ended session's prize with its winner, and the wins tab
            // lists the member's own prizes.
            Assert.Contains("Un panier gourmand | Camille Martin", phone.Run("tap menu", "tap Jeux", "tap Résultats"));
            Assert.Contains("- Un panier gourmand", phone.Run("tap Mes gains"));

            phone.Run("back");
            // RunUnreachable is expected to end in the generic error toast, with no loading
            // indicator left on screen.
            var screen = phone.RunUnreachable("tap Résultats");
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", screen);
            Assert.DoesNotContain("(loading", screen);
        }

        [Fact]
        public async Task Donate_FromTheProgrammesCharityPageSpendsThePointsAndRefusesPastTheBalance()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            // The charity list opens as an external link, so the test fetches that page itself and
            // pulls one charity's link out of its HTML to open in the app.
            var opened = Regex.Match(phone.Run("tap menu", "tap Dons", "tap Accéder à la liste des organismes"), @"\(opened link: (\S+)\)").Groups[1].Value;
            var page = await new HttpClient().GetStringAsync(opened);
            var link = Regex.Match(page, "href=\"([^\"]+)\">Un Arbre Pour Demain").Groups[1].Value;

            // 200 points exceed the fresh member's 100, so this gift is expected to fail once
            // confirmed.
            var screen = phone.Run($"open {link}", "tap 200 points");
            Assert.Contains("[alert] Faire un don", screen);
            screen = phone.Run("answer Annuler");
            // Cancelling the confirmation must leave this charity's endowment at zero.
            Assert.Equal(0, (await new EndUserDonationsService(Config.CharityUrl, provider, null).GetCharity("charity-2")).MyTotalEndowment);
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", phone.Run("tap 200 points", "answer Oui"));

            // The same link with the other charity's id opens the page where 100 points buy a 1 €
            // gift, leaving the member with 0 points.
            phone.Run("back", $"open {link.Replace("charity-2", "charity-1")}");
            Assert.Contains("Merci ! Votre don de 1 € a bien été enregistré.", phone.Run("tap 100 points", "answer Oui"));
            Assert.Equal(1.0, (await new EndUserDonationsService(Config.CharityUrl, provider, null).GetCharity("charity-1")).MyTotalEndowment);
            Assert.Equal(0, (await new EndUserCustomerMasterService(Config.CustomerMasterUrl, provider, null).GetPerson()).Loyalty.Points);
        }
    }
}
