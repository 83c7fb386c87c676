/*
 * Sets up a receipt-scanning page: a new ScanReceiptViewModel becomes its binding context, toolbar
 * actions call into it, and each time the page appears three content areas are rebuilt from
 * app-level control templates sharing that view model before its OnLoad runs.
 */
using System;

using Xamarin.Forms;

using Branding.ViewModels.Receipts;

using Branding.Resources;


namespace Branding.Views.Receipts
{
    public partial class AndroidScanReceiptView
    {

        public AndroidScanReceiptView()
        {
            InitializeComponent();

            BindingContext = new ScanReceiptViewModel();

            // Items are added only when the XAML declared none, so a toolbar defined there is kept
            // unchanged.
            if (ToolbarItems.Count == 0)
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.NewReceipts, "receipt_scanner.png", async () => await ((ScanReceiptViewModel)BindingContext).NewReceipt()));
                ToolbarItems.Add(new ToolbarItem(AppResources.Help, "", () => ((ScanReceiptViewModel)BindingContext).ShowHelpCommand.Execute(null)));
            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Fresh views are created on every appearance; the lookup and casts expect a
            // ControlTemplate stored under this key.
            View _ValidatingView = (View)((ControlTemplate)(Application.Current.Resources["ValidatingControlTemplate"])).CreateContent();
            // Sharing the page's binding context lets the template bind to the same view model.
            _ValidatingView.BindingContext = this.BindingContext;
            validatingReceiptContentView.Content = _ValidatingView;

            View _ValidatedView = (View)((ControlTemplate)(Application.Current.Resources["ValidatedControlTemplate"])).CreateContent();
            _ValidatedView.BindingContext = this.BindingContext;
            validatedReceiptContentView.Content = _ValidatedView;

            View _RefusedView = (View)((ControlTemplate)(Application.Current.Resources["RefusedControlTemplate"])).CreateContent();
            _RefusedView.BindingContext = this.BindingContext;
            refusedReceiptContentView.Content = _RefusedView;

            // OnLoad runs after all three views are attached, so their bindings see whatever state
            // it sets.
            await ((ScanReceiptViewModel)this.BindingContext).OnLoad();
        }

    }

}
