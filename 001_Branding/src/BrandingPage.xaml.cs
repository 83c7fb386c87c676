/*
 * Master-detail page whose title comes from the configuration read through the dependency service,
 * and which is driven by messenger messages. Show and hide menu messages open or close the master
 * pane. A show view message creates a page of the requested type and pushes it on the detail
 * navigation page, building that navigation page on the first request. currentPageType holds the
 * type on top of the stack, so choosing the view already shown creates no second page, and the pop
 * handlers keep it current.
 */
using Branding.Configuration;
using Branding.Controls;
using Branding.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Branding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrandingPage : MasterDetailPage
    {
        #region Constructors

        public BrandingPage()
        {
            InitializeComponent();
            var configurationReader = DependencyService.Get<IConfigurationReader>(DependencyFetchTarget.GlobalInstance);
            var configuration = configurationReader.ReadConfiguration();
            Title = configuration.ApplicationName;
            // The page registers itself as recipient, so the messenger delivers these messages to
            // this instance.
            Messenger.Default.Register<ShowMenuMessage>(this, OnShowMenuMessageRecieved);
            Messenger.Default.Register<HideMenuMessage>(this, OnHideMenuMessageRecieved);
            Messenger.Default.Register<ShowViewMessage>(this, OnShowViewMessageRecieved);
        }

        #endregion

        #region Fields

        private Type currentPageType;

        #endregion

        #region Methods

        private void OnShowMenuMessageRecieved(ShowMenuMessage message)
        {
            IsPresented = true;
        }

        private void OnHideMenuMessageRecieved(HideMenuMessage message)
        {
            IsPresented = false;
        }

        private void OnShowViewMessageRecieved(ShowViewMessage message)
        {
            // Choosing the view already on top skips page creation and only closes the menu below.
            if (currentPageType != message.ViewType)
            {
                currentPageType = message.ViewType;
                // The type needs a public parameterless constructor and must derive from Page, or
                // this line throws.
                var newPage = (Page)Activator.CreateInstance(message.ViewType);
                // Later views are pushed onto the existing stack; the first view gets a new
                // navigation page with both pop events hooked.
                if(Detail is BrandingNavigationPage)
                {
                    ((BrandingNavigationPage)Detail).Navigation.PushAsync(newPage);
                }
                else
                {
                    var detail = new BrandingNavigationPage(newPage);
                    detail.Popped += OnPagePopped;
                    detail.PoppedToRoot += OnPagePopped;
                    Detail = detail;
                }
                
            }
            // The menu closes after every view request, whether or not a page was created.
            IsPresented = false;
        }

        private void OnPagePopped(object sender, NavigationEventArgs e)
        {
            // After going back (one page or to the root), track the page now on top, so that
            // choosing the popped view again creates it anew.
            currentPageType = ((NavigationPage)Detail).CurrentPage?.GetType();
        }
        #endregion
    }
}
