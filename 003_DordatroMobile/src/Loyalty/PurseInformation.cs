/*
 * Holds two amounts as doubles, an available one and a maximum.
 */
namespace Dordatro.Mobile.Loyalty
{
	public class PurseInformation
	{

		public double AvailableAmount { get; set; }

		public double MaxAmount { get; set; }
	}
}
