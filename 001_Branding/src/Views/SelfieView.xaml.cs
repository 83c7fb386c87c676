/*
 * Gives the page's webView control to the SelfieViewModel that serves as its BindingContext.
 */
using Branding.ViewModels;
using Xamarin.Forms;

namespace Branding.Views {
    public partial class SelfieView : ContentPage {
        public SelfieView() {
            // This must run first, because it loads the XAML that creates webView.
            InitializeComponent();
            ((SelfieViewModel)BindingContext).WebView = webView;
        }
    }
}
