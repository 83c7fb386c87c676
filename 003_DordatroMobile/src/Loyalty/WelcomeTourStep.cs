/*
 * Data for one tour step: an image link, a title and a description.
 */
namespace Dordatro.Mobile.Loyalty
{
	public class WelcomeTourStep
	{
		public string ImageUri { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
	}
}
