/*
 * Checks the news, mall-shop and store-locator screens by driving a TestPhone with text commands
 * such as tap, type and back, then searching the returned screen text. Each test builds its own
 * phone in a fresh home directory, and the using declaration deletes that directory at the end.
 * The news and shop tests use the shared demo account. The store test signs up a new member, so
 * changing its preferred store leaves the demo account alone, and it then reads that change back
 * from the server.
 */
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Xunit;

namespace Tests
{
    /// <summary>News, mall shops and stores, as a user finds them on the phone.</summary>
    public class PlacesTests
    {
        /// <summary>
        /// Shorthand for the shared configuration singleton, which the TestPhone constructor points
        /// at the local server before the URL is read.
        /// </summary>
        private static Configuration Config => Configuration.Instance;

        [Fact]
        public void News_GuestsBrowseThemAndReadOne()
        {
            // Guest path: Start is called without LogIn. The constructor has already written the
            // tour flag, so the tour is skipped.
            using var phone = new TestPhone();
            phone.Phone.Start();

            var list = phone.Run("tap Tout voir #2");
            Assert.Contains("== Actualités ==", list);
            // A news entry shows its shop and its headline joined by " | ".
            Assert.Contains("- Mode & Musique | Concert en magasin", list);
            Assert.Contains("Un atelier de cuisine italienne samedi.", phone.Run("tap Atelier cuisine"));
        }

        /// <summary>
        /// Runs once per row. The second argument lists which of the three news items must be
        /// visible after that filter.
        /// </summary>
        [Theory]
        [InlineData("Aucun filtre", new[] { "Soldes sur les baskets", "Atelier cuisine", "Concert en magasin" })]
        [InlineData("Mes centres d'intérêt", new[] { "Soldes sur les baskets" })]
        [InlineData("Musique", new[] { "Concert en magasin" })]
        public void NewsFilter_ShowsOnlyTheMatchingNews(string filter, string[] shown)
        {
            using var phone = new TestPhone();
            phone.LogIn("demo@example.com", "Demo1234");

            // Run returns only the last screen, which is the list after the filter is applied.
            var screen = phone.Run("tap menu", "tap Actualités", "tap Filtrer", $"tap {filter}");

            Assert.Contains("== Actualités ==", screen);
            // Visibility must equal membership in one direction and the other. For "Musique",
            // Concert en magasin must appear, and Soldes sur les baskets and Atelier cuisine must
            // be absent.
            foreach (var news in new[] { "Soldes sur les baskets", "Atelier cuisine", "Concert en magasin" })
                Assert.Equal(shown.Contains(news), screen.Contains(news));
        }

        [Fact]
        public void MallShops_AreGroupedSearchedByNameAndLeadToTheirSite()
        {
            using var phone = new TestPhone();
            phone.LogIn("demo@example.com", "Demo1234");
            var screen = phone.Run("tap menu", "tap Boutiques");
            // Shops appear under an indented letter heading, each with its category after " | ".
            Assert.Contains("  L\n  - La Belle Assiette | Cuisine", screen);

            // Only the part after "[Filtrer]" is checked, and it must hold no entry line. So
            // "cuisine" matches no shop name, even though La Belle Assiette has the category
            // Cuisine. Indexing [1] throws if "[Filtrer]" is missing.
            Assert.DoesNotContain("- ", phone.Run("type SearchBar cuisine").Split("[Filtrer]")[1]);
            // The search is upper case but still finds Sportissimo.
            Assert.Contains("- Sportissimo", phone.Run("type SearchBar SPORT"));

            // Typing into SearchBar with no text clears the search before the shop is opened.
            screen = phone.Run("type SearchBar", "tap La Belle Assiette");
            Assert.Contains("Un atelier de cuisine italienne samedi.", screen);
            Assert.Contains("(web page: http://localhost:5080/shops/assiette)", phone.Run("tap Voir le site"));
            // The two backs return to the shop list, where the Cuisine category filter hides
            // Sportissimo.
            Assert.DoesNotContain("Sportissimo", phone.Run("back", "back", "tap Filtrer", "tap Cuisine"));
        }

        [Fact]
        public async Task StoreLocator_PinsSearchesByReferenceAndSavesThePreferredStore()
        {
            // The member signs up with home store PARIS02, which is why Paris Bastille starts out
            // starred.
            var (login, provider) = await ServerFixture.NewMember();
            using var phone = new TestPhone();
            phone.LogIn(login);
            var screen = phone.Run("tap menu", "tap Magasins");
            Assert.Contains("(map: Magasin Lyon Part-Dieu, Magasin Paris Bastille, Magasin Marseille Vieux-Port; around 45.764,4.8357", screen);
            Assert.Contains("- Magasin Paris Bastille | [4 place de la Bastille, 75011 Paris] | [ic_star.png]", screen);

            // The search text is a store reference in lower case, and it hides the other stores.
            screen = phone.Run("type SearchBar mars03");
            Assert.DoesNotContain("Magasin Paris Bastille |", screen);
            // Tapping an address opens a geo: query with the address URL-encoded.
            Assert.Contains("(opened link: geo:0,0?q=2+quai+du+Port%2C+13002+Marseille)", phone.Run("tap 2 quai du Port, 13002 Marseille"));

            screen = phone.Run("tap Magasin Marseille Vieux-Port / ic_star_border.png", "type SearchBar");
            Assert.Contains("- Magasin Marseille Vieux-Port | [2 quai du Port, 13002 Marseille] | [ic_star.png]", screen);
            Assert.Contains("- Magasin Paris Bastille | [4 place de la Bastille, 75011 Paris] | [ic_star_border.png]", screen);
            // Confirms on the server, with the member's own provider, that the starred store
            // became the member's store.
            Assert.Equal("MARS03", (await new EndUserCustomerMasterService(Config.CustomerMasterUrl, provider, null).GetPerson()).Store.StoreReferenceCode);
        }
    }
}
