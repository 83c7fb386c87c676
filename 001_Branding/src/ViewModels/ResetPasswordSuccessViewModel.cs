/*
 * Backs the page shown after a password reset request succeeds, with one command that returns the
 * user to the start of the navigation stack.
 */
using Branding.Resources;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;

namespace Branding.ViewModels
{
    public class ResetPasswordSuccessViewModel : ViewModelBase
    {
        #region Constructors
        public ResetPasswordSuccessViewModel()
        {
            GoToHomeCommand = new RelayCommand(GoToHome);
        }
        #endregion

        #region Properties

        public RelayCommand GoToHomeCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Async void because RelayCommand wraps a plain Action, so the awaited pop cannot return a
        /// Task.
        /// </summary>
        private async void GoToHome()
        {
        
            await App.Instance.PopToRootAsync();
        }

        #endregion

    }
}
