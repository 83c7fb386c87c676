/*
 * Builds a receipt-scanning page whose toolbar buttons and appearing event all hand off to the
 * ScanReceiptViewModel expected in BindingContext.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Branding.Controls;
using Branding.Resources;
using Branding.ViewModels.Receipts;

namespace Branding.Views.Receipts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanReceiptView : SegmentedControl
    {
        public ScanReceiptView()
        {
            InitializeComponent();
            
            // If the XAML already declared any toolbar item, neither button is added.
            if (ToolbarItems.Count == 0)
            {
                // BindingContext is read when the button is tapped, so a context assigned after
                // construction is still used.
                ToolbarItems.Add(new ToolbarItem(
                    AppResources.NewReceipts, 
                    "receipt_scanner.png", 
                    async () => await ((ScanReceiptViewModel)BindingContext).NewReceipt()));
                
                ToolbarItems.Add(new ToolbarItem(
                    AppResources.Help, 
                    "", 
                    () => ((ScanReceiptViewModel)BindingContext).ShowHelpCommand.Execute(null)));
            }
        }
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, after the base handler.
            await ((ScanReceiptViewModel)BindingContext).OnLoad();
        }
    }
}
