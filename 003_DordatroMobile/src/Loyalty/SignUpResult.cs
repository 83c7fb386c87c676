/*
 * An empty class; it holds no data and declares no members.
 */
namespace Dordatro.Mobile.Loyalty
{
	public class SignUpResult
	{
	}
}
