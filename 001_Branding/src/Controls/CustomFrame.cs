/*
 * A Frame subclass that adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
    public class CustomFrame : Frame
    {
        public CustomFrame() : base()
        {
        }
    }
}
