/*
 * Code-behind of the change-password page; it only loads its XAML.
 */
using Xamarin.Forms;

namespace Branding.Views
{
    public partial class ChangePasswordView : ContentPage
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }
    }
}
