/*
 * One purse movement: its id, its amount and whether it is still pending.
 */
namespace Dordatro.Mobile.Loyalty
{
	public class PurseTransaction
	{

		public string Id { get; set; }

		public bool IsPending { get; set; }

		public double Amount { get; set; }
	}
}
