/*
 * Organization details: name plus website, Gcu and welcome image URLs, all as plain strings.
 */
namespace Dordatro.Mobile.CustomerMaster
{
    public class Organization
    {
        public string Name { get; set; }

        public string WebsiteUrl { get; set; }

        public string GcuUrl { get; set; }

        public string WelcomeImageUrl { get; set; }
    }
}
