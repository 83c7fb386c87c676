using Xamarin.Forms;

namespace Branding.Effects
{
    /// <summary>Adds an eye to a password entry that shows and hides the password; the platform's effect does the work.</summary>
    public class ShowHidePassEffect : RoutingEffect
    {
        public ShowHidePassEffect() : base("Showhide.ShowHideEffect")
        {
        }
    }
}
