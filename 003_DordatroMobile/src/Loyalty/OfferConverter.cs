/*
 * Plain settings holder: a minimum point value, a schedule type name and a priority.
 */
namespace Dordatro.Mobile.Loyalty
{
	public class OfferConverter
	{
		public double MinimumPoint { get; set; }
		
		public string ScheduleTypeName { get; set; }
		
		public int Priority { get; set; }
	}
}
