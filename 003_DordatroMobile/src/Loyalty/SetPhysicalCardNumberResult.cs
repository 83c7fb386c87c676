/*
 * Pairs a numeric result code with its accompanying text.
 */
namespace Dordatro.Mobile.Loyalty
{
	public class SetPhysicalCardNumberResult
	{
		public int ResultCode { get; set; }

		public string ResultText { get; set; }
	}
}
