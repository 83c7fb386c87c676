/*
 * Data holder for profile names, email, avatar URL and a business token.
 */
namespace Branding.Controls
{
	public class FacebookProfile
	{
		
		public string Firstname { get; set; }

		public string Lastname { get; set; }

		public string Email { get; set; }

		public string AvatarUrl { get; set; }

		public string TokenForBusiness { get; set; }
	}
}
