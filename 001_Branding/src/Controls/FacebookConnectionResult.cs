/*
 * Holds an access token, its expiry time and the profile.
 */
using System;
namespace Branding.Controls
{
	public class FacebookConnectionResult
	{
		public string AccessToken { get; set; }

		public DateTime ExpireAt { get; set; }

		public FacebookProfile Profile { get; set; }
	}
}
