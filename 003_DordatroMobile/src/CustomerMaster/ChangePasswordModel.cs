/*
 * Holds the three password fields of a change-password form and raises PropertyChanged with the
 * property's name after every set, even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dordatro.Mobile.CustomerMaster
{
    /// <summary>
    /// Old and new passwords; each change is notified so that a form can re-check its inputs.
    /// </summary>
    public class ChangePasswordModel : INotifyPropertyChanged
    {
        private string oldPassword;
        private string password;
        private string confirmPassword;

        public event PropertyChangedEventHandler PropertyChanged;

        public string OldPassword { get { return oldPassword; } set { oldPassword = value; OnPropertyChanged(); } }

        public string Password { get { return password; } set { password = value; OnPropertyChanged(); } }

        public string ConfirmPassword { get { return confirmPassword; } set { confirmPassword = value; OnPropertyChanged(); } }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property, so setting Password
        /// raises the event with "Password"; the ?. skips the call while nobody listens.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
