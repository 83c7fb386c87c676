/*
 * EntryCell subclass that adds no members, with an empty constructor.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
	public class PasswordCell : EntryCell
	{
		public PasswordCell()
		{
		}
	}
}
