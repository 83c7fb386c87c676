using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The account jobs, as a user does them on the phone.</summary>
    public class AccountTests
    {
        private static Configuration Config => Configuration.Instance;

        /// <summary>
        /// Signs in afresh and reads the profile; the default is the password these tests type for
        /// members from ServerFixture.NewMember.
        /// </summary>
        private static Task<Person> PersonOf(string login, string password = "Secret123") =>
            new EndUserCustomerMasterService(Config.CustomerMasterUrl, ServerFixture.Member(login, password), null).GetPerson();

        [Fact]
        public async Task LogIn_NeedsBothFieldsRefusesAWrongPasswordAndShowsTheMemberHome()
        {
            var (login, _) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.Phone.Start();
            // With only the username typed the button stays disabled: both fields are needed.
            Assert.Contains("[Se connecter] (disabled)", phone.Run("tap Se connecter", "answer Se connecter", $"type ConnectionView_Username_Entry {login}"));

            var screen = phone.Run("type ConnectionView_Password_Entry Wrong1234", "tap ConnectionView_Connect_button");
            // A wrong password raises this alert, which "answer Fermer" below closes before the
            // retry.
            Assert.Contains("[alert] Echec de l'authentification", screen);

            screen = phone.Run("answer Fermer", "type ConnectionView_Password_Entry Secret123", "tap ConnectionView_Connect_button");
            Assert.Contains("== Club Fidélité ==", screen);
            Assert.Contains("100\npoints", screen);
            // A login saves a non-empty refresh token, which a restart later reads back.
            Assert.False(string.IsNullOrEmpty(File.ReadAllText(phone.Document("refresh_token"))));
        }

        [Fact]
        public async Task Facebook_AKnownAccountLandsHomeAndAnUnknownOneSignsUpFromItsProfile()
        {
            // The account LoginManager holds before this test changes it is already known, so it
            // lands on a member home with 250 points.
            using (var phone = new TestPhone())
            {
                phone.Phone.Start();
                Assert.Contains("250\npoints", phone.Run("tap Se connecter", "answer Se connecter", "tap Continuer avec Facebook"));
            }

            // A fresh token on each run keeps the account unknown to the server.
            var token = "facebook-token-" + Guid.NewGuid().ToString("N");
            // LoginManager.Account is static, so it is put back in finally for the other tests.
            var known = Xamarin.Facebook.Login.LoginManager.Account;
            Xamarin.Facebook.Login.LoginManager.Account = JObject.Parse($"{{\"token\":\"{token}\",\"first_name\":\"Nina\",\"last_name\":\"Morel\",\"email\":\"nina@example.com\",\"token_for_business\":\"tfb-nina\"}}");
            try
            {
                using var phone = new TestPhone();
                phone.Phone.Start();
                var form = phone.Run("tap Se connecter", "answer Se connecter", "tap ConnectionView_Facebook_Button");
                Assert.Contains("<firstName> = \"Nina\"", form);

                Assert.Contains("100\npoints", phone.Run("tap S'inscrire"));
                // The account made by S'inscrire is then reached through the facebook_finaluser
                // grant with the same token.
                var provider = new OAuth2ExternalProvividerAuthenticationProvider(Config.OAuthUrl, Config.ClientId, Config.ClientSecret, "facebook_finaluser", token);
                Assert.Equal("Morel", (await new EndUserCustomerMasterService(Config.CustomerMasterUrl, provider, null).GetPerson()).LastName);
            }
            finally
            {
                Xamarin.Facebook.Login.LoginManager.Account = known;
            }
        }

        [Fact]
        public async Task SignUp_TwoStepsCreateTheMemberOnTheServer()
        {
            // A unique login on each run, so sign-up never meets a taken one.
            var login = $"new{Guid.NewGuid():N}@example.com";
            using var phone = new TestPhone();
            phone.Phone.Start();
            var screen = phone.Run("tap Se connecter", "answer Créer un compte", $"type ConnectionView_Username_Entry {login}", "type ConnectionView_Password_Entry Secret123");
            // "Secret123" has 9 characters, shown as 9 bullets until the eye is tapped.
            Assert.Contains("= \"•••••••••\" [eye]", screen);
            Assert.Contains("= \"Secret123\" [eye]", phone.Run("tap ConnectionView_Password_Entry eye"));

            phone.Run("tap ConnectionView_Connect_button", "type firstName Léa", "type lastName Roux", "type store Magasin Lyon Part-Dieu");
            // An address like lea@example, with no domain suffix, keeps S'inscrire disabled.
            Assert.Contains("[S'inscrire] (disabled)", phone.Run("type email lea@example"));
            screen = phone.Run("type email lea@example.com", "tap S'inscrire");

            Assert.Contains("100\npoints", screen);
            var person = await PersonOf(login);
            // The store typed by name is saved as its reference code, LYON01 here.
            Assert.Equal(("Roux", "LYON01"), (person.LastName, person.Store.StoreReferenceCode));
        }

        [Fact]
        public void SignUp_ATakenLoginComesBackUnderItsField()
        {
            using var phone = new TestPhone();
            phone.Phone.Start();
            phone.Run("tap Se connecter", "answer Créer un compte", "type ConnectionView_Username_Entry demo@example.com", "type ConnectionView_Password_Entry Other1234",
                "tap ConnectionView_Connect_button", "type firstName Léa", "type lastName Roux", "type email lea@example.com");

            var screen = phone.Run("tap S'inscrire");

            Assert.Contains("<ConnectionView_Username_Entry> = \"demo@example.com\"\nCet identifiant existe déjà", screen);
            Assert.Contains("[Valider] (disabled)", screen);
            Assert.DoesNotContain("(loading", screen);
        }

        [Fact]
        public void ResetPassword_ShowsTheServersMessageForAnUnknownUserAndTheEmailItWroteTo()
        {
            using var phone = new TestPhone();
            phone.Phone.Start();
            var screen = phone.Run("tap Se connecter", "answer Se connecter", "tap Mot de passe oublié", "type Nom d'utilisateur nobody@example.com", "tap Récupérer un nouveau mot de passe");
            // For an unknown user the server's own message is shown as it comes.
            Assert.Contains("No account has this username", screen);

            screen = phone.Run("type Nom d'utilisateur demo@example.com", "tap Récupérer un nouveau mot de passe");
            Assert.Contains("Un nouveau mot de passe a été envoyé à l'adresse : d***@example.com", screen);
        }

        [Fact]
        public async Task Restart_RestoresTheSessionAndARefusedTokenLeavesTheGuestHome()
        {
            var (login, _) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);

            Assert.Contains("100\npoints", phone.Restart());

            // A token the server refuses makes the restart fall back to the guest home instead of
            // failing.
            File.WriteAllText(phone.Document("refresh_token"), "forged");
            Assert.Contains("Inscrivez-vous ou connectez-vous", phone.Restart());
        }

        [Fact]
        public async Task LogOut_EmptiesTheSavedTokenAndShowsTheGuestHome()
        {
            var (login, _) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);

            var screen = phone.Run("tap menu", "tap Mon profil", "tap Se déconnecter");

            Assert.Contains("Inscrivez-vous ou connectez-vous", screen);
            // Logging out leaves the token file in place but empty.
            Assert.Equal("", File.ReadAllText(phone.Document("refresh_token")));
        }

        [Fact]
        public async Task Profile_SavesFieldsAndOptoutsNamesAnEmptyRequiredFieldAndShowsAFailure()
        {
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);

            Assert.Contains("(on) Messagerie vocale", phone.Run("tap menu", "tap Mon profil"));
            // Tapping E-mail and Messagerie vocale turns both off, which saves an optout for each.
            var screen = phone.Run("type Ville Nantes", "tap E-mail", "tap Messagerie vocale", "tap Valider");

            Assert.Contains("(toast: ✓ Modifications enregistrées !)", screen);
            Assert.Equal("Nantes", (await PersonOf(login)).City);
            var optouts = await new EndUserCustomerMasterService(Config.CustomerMasterUrl, provider, null).GetOptouts();
            Assert.Equal(new[] { Media.Email, Media.Voicemail }, optouts.Select(o => o.Media).OrderBy(m => m));
            Assert.Contains("(off) Messagerie vocale", phone.Run("back", "tap menu", "tap Mon profil"));
            // Typing nothing empties the required E-mail field.
            screen = phone.Run("type E-mail", "tap Valider");
            Assert.Contains("(toast: ✗ Le champ E-mail est obligatoire", screen);
            Assert.DoesNotContain("(loading", screen);

            phone.Run("back");
            // Through RunUnreachable the profile load fails with the generic toast and no
            // lingering loader.
            screen = phone.RunUnreachable("tap menu", "tap Mon profil");
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", screen);
            Assert.DoesNotContain("(loading", screen);
        }

        [Fact]
        public async Task Hobbies_EachToggleIsSavedOnTheServer()
        {
            var (login, _) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);

            Assert.Contains("[Cuisine] (on)", phone.Run("tap menu", "tap Mon profil", "tap Centres d'intérêt", "tap Cuisine"));

            // The hobby labelled Cuisine is saved under the id "cuisine".
            Assert.Equal(new[] { "cuisine" }, (await PersonOf(login)).Hobbies);
        }

        [Fact]
        public async Task ChangePassword_NeedsAMatchingConfirmationAndTheRightOldPasswordAndShowsAFailure()
        {
            var (login, _) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            phone.Run("tap menu", "tap Mon profil", "tap Changer de mot de passe", "type Ancien mot de passe Wrong1234", "type Nouveau mot de passe Newer1234");
            Assert.Contains("[Valider] (disabled)", phone.Run("type Confirmez le mot de passe Newer1235"));

            Assert.Contains("(toast: ✗ The old password is incorrect)", phone.Run("type Confirmez le mot de passe Newer1234", "tap Valider"));

            Assert.Contains("(toast: ✓ Mot de passe modifié)", phone.Run("type Ancien mot de passe Secret123", "tap Valider"));
            // Signing in with the new password proves the change reached the server.
            Assert.Equal("Roux", (await PersonOf(login, "Newer1234")).LastName);

            phone.Run("tap Changer de mot de passe", "type Ancien mot de passe Newer1234", "type Nouveau mot de passe Newest1234", "type Confirmez le mot de passe Newest1234");
            var screen = phone.RunUnreachable("tap Valider");
            Assert.Contains("(toast: ✗ Une erreur est survenue :()", screen);
            Assert.DoesNotContain("(loading", screen);
        }
    }
}
