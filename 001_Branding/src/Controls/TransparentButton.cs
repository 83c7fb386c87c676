/*
 * Button subclass that adds no members or behaviour.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
	public class TransparentButton : Button
	{
		public TransparentButton()
		{
		}
	}
}
