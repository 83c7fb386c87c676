/*
 * Backs a first-run screen whose close command pops the current view through the app instance.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    public class FirstRunViewModel : ViewModelBase
    {
        // Constructors

        public FirstRunViewModel()
        {
            CloseCommand = new RelayCommand(Close);
        }

        // Properties

        public RelayCommand CloseCommand { get; private set; }

        // Methods

        private void Close()
        {
            // The pop is queued onto the main thread, so Close returns before navigation finishes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.Instance.PopViewAsync();
            });
        }
    }
}
