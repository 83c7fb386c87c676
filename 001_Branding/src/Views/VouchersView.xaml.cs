/*
 * Loads vouchers through the bound view model each time the view appears, and passes tapped
 * available vouchers to that view model's use command.
 */
using System;
namespace Branding.Views {
    public partial class VouchersView : global::Branding.Controls.SegmentedControl {
        public VouchersView() {
            InitializeComponent();
        }
        protected override async void OnAppearing() {
            base.OnAppearing();
            // BindingContext must already be a VouchersViewModel here; otherwise the cast throws.
            await ((global::Branding.ViewModels.VouchersViewModel)this.BindingContext).LoadVouchers();
        }
        private void Handle_AvailableVouchersItemTapped(object sender, global::Xamarin.Forms.ItemTappedEventArgs e) {
            ((global::Branding.ViewModels.VouchersViewModel)this.BindingContext).UseVoucherCommand.Execute(e.Item);
        }
    }
}
