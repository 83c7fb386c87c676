/*
 * Backs a profile screen that loads the signed-in person, lets them edit it, and saves the
 * changes. OnLoad reads the sign-up field definitions (cached in SignUpManager), the person, their
 * contact opt-outs, the assembly version and the organization's GCU URL, and from these derives
 * the enabled and active flags for email, SMS and voice messages. Save first validates required
 * fields by reflection. It then compares each channel flag with the opt-outs loaded earlier to set
 * or remove opt-outs, submits a new physical card number, and finally updates the person. Save
 * relies on the service and opt-out list that only OnLoad assigns, so OnLoad must finish first.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Branding.Views;
using Branding.Views.Profile;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Dordatro.Mobile.Loyalty;
using Xamarin.Forms;
using System.Collections.Generic;
using Branding.Resources;
using Acr.UserDialogs;
using System;

namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    public class MyProfileViewModel : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// Assigned only in OnLoad; Save and UpdateOptout call it, so it is null until OnLoad gets
        /// past the service construction.
        /// </summary>
        private EndUserCustomerMasterService customerMasterService;
        /// <summary>
        /// Snapshot taken in OnLoad and never refreshed, so a second Save compares against the
        /// opt-outs as they were at load time.
        /// </summary>
        private IEnumerable<Optout> optouts;

        private Person person;
        private string physicalCardNumber;
        private bool physicalCardNumberIsEnabled;
        private string mySponsorCode;
        private string sponsor;
        /// <summary>
        /// Each channel has two flags: Enabled means the person has a contact value for it, and
        /// Active means no opt-out exists for that media and contact value.
        /// </summary>
        private bool isEmailActive;
        private bool isEmailEnabled;

        private bool isSMSActive;
        private bool isSMSEnabled;

        private bool isVocalMessageActive;
        private bool isVocalMessageEnabled;

        private bool showPasswordChange = false;
        private string version;
        private string gcu;

        public MyProfileViewModel()
        {
            // CanSave always returns true, so the command is never disabled and Save's own
            // validation is the only gate.
            SaveCommand = new RelayCommand(Save, CanSave);
            ChangePasswordCommand = new RelayCommand(ChangePassword);
            ShowHobbiesCommand = new RelayCommand(ShowHobbies);
            DisconnectCommand = new RelayCommand(Disconnect);
            ShowGCUCommand = new RelayCommand(ShowGCU);
            this.showPasswordChange = false;
        }

        public string Version
        {
            get
            {
                return version;
            }
            private set
            {
                Set(ref version, value);
            }
        }

        public string GCU
        {
            get
            {
                return gcu;
            }
            private set
            {
                Set(ref gcu, value);
            }
        }

        public Person Person
        {
            get
            {
                return person;
            }
            set
            {
                Set(nameof(Person), ref person, value);
            }
        }

        public bool ShowPasswordChange
        {
            get
            {
                return showPasswordChange;
            }

            set
            {
                Set(ref showPasswordChange, value);
            }
        }

        public string PhysicalCardNumber
        {
            get
            {
                return physicalCardNumber;
            }
            set
            {
                Set(ref physicalCardNumber, value);
            }
        }

        public bool PhysicalCardNumberIsEnabled
        {
            get
            {
                return physicalCardNumberIsEnabled;
            }
            set
            {
                Set(ref physicalCardNumberIsEnabled, value);
            }
        }

        public string MySponsorCode
        {
            get
            {
                return mySponsorCode;
            }
            set
            {
                Set(ref mySponsorCode, value);
            }
        }

        public string Sponsor
        {
            get
            {
                return sponsor;
            }
            set
            {
                Set(ref sponsor, value);
            }
        }

        public bool IsEmailActive
        {
            get
            {
                return isEmailActive;
            }
            set
            {
                Set(ref isEmailActive, value);
            }
        }

        public bool IsEmailEnabled
        {
            get
            {
                return isEmailEnabled;
            }
            set
            {
                Set(ref isEmailEnabled, value);
            }
        }

        public bool IsSMSActive
        {
            get
            {
                return isSMSActive;
            }
            set
            {
                Set(ref isSMSActive, value);
            }
        }

        public bool IsSMSEnabled
        {
            get
            {
                return isSMSEnabled;
            }
            set
            {
                Set(ref isSMSEnabled, value);
            }
        }

        public bool IsVocalMessageActive
        {
            get
            {
                return isVocalMessageActive;
            }
            set
            {
                Set(ref isVocalMessageActive, value);
            }
        }

        public bool IsVocalMessageEnabled
        {
            get
            {
                return isVocalMessageEnabled;
            }
            set
            {
                Set(ref isVocalMessageEnabled, value);
            }
        }

        /// <summary>
        /// The setter raises no notification, so OnLoad raises PropertyChanged by hand after
        /// assigning; the value is null when no "civility" sign-up field exists.
        /// </summary>
        public IEnumerable<string> Civilities { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand ChangePasswordCommand { get; private set; }

        public RelayCommand ShowHobbiesCommand { get; private set; }

        public RelayCommand DisconnectCommand { get; private set; }

        public RelayCommand ShowGCUCommand { get; private set; }

        public async Task OnLoad()
        {
            // Both the success path and the catch hide this indicator before returning.
            UserDialogs.Instance.ShowLoading(AppResources.Loading);
            try
            {
                // Users signed in through an external provider get no password change;
                // ChangePassword checks the same flag.
                ShowPasswordChange = !App.Instance.PersonManager.IsLoggedWithExternalProvider;
                // Fetches only when the cache is null or empty; ValidateInputs later reads the
                // same cached fields.
                if (SignUpManager.Instance.SignUpFields == null || SignUpManager.Instance.SignUpFields.Count() == 0)
                    SignUpManager.Instance.SignUpFields = await App.Instance.SDKCustomerMasterService.GetsSignUpFields();
                if (SignUpManager.Instance.SignUpFields != null)
                {
                    // Matches the field name without regard to case and takes the first match; the
                    // null-conditional leaves Civilities null when nothing matches.
                    this.Civilities = SignUpManager.Instance.SignUpFields.Where(f => "civility".Equals(f.Field, StringComparison.OrdinalIgnoreCase)).FirstOrDefault()?.Values;
                    this.RaisePropertyChanged(nameof(Civilities));
                }
                customerMasterService = new EndUserCustomerMasterService(Configuration.Instance.CustomerMasterUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);
                // Everything below reads Person, so if this call or any later step throws, control
                // jumps to the catch and the properties already set keep their values.
                Person = await customerMasterService.GetPerson();
                optouts = await customerMasterService.GetOptouts();
                MySponsorCode = Person.Loyalty?.MySponsorCode;
                if (Person.Loyalty != null && Person.Loyalty.Sponsor != null)
                {
                    Sponsor = $"{Person.Loyalty.Sponsor.FirstName} {Person.Loyalty.Sponsor.LastName}";
                }
                PhysicalCardNumber = Person.Loyalty?.PhysicalCardNumber;
                // The card field is editable only when no card number is on file and the feature
                // is allowed; for example, a stored number "123" makes it false whatever the
                // feature says.
                PhysicalCardNumberIsEnabled = String.IsNullOrEmpty(PhysicalCardNumber) && App.Instance.CheckIfFeatureIsAllowed("allowPhysicalCard");
                IsEmailEnabled = !String.IsNullOrEmpty(Person.Email);
                // SMS and voice messages both depend on the mobile number, so they are enabled or
                // disabled together.
                IsVocalMessageEnabled = !String.IsNullOrEmpty(person.Mobile);
                IsSMSEnabled = !String.IsNullOrEmpty(person.Mobile);
                IsEmailActive = optouts.FirstOrDefault(o => o.Media == Media.Email && o.MeanOfContact.Equals(person.Email, StringComparison.OrdinalIgnoreCase)) == null;
                IsSMSActive = optouts.FirstOrDefault(o => o.Media == Media.Sms && o.MeanOfContact.Equals(person.Mobile, StringComparison.OrdinalIgnoreCase)) == null;
                IsVocalMessageActive = optouts.FirstOrDefault(o => o.Media == Media.Voicemail && o.MeanOfContact.Equals(person.Mobile, StringComparison.OrdinalIgnoreCase)) == null;
                Version = typeof(MyProfileViewModel).GetTypeInfo().Assembly.GetName().Version.ToString();
                var organization = await App.Instance.SDKCustomerMasterService.GetOrganization();
                GCU = organization.GcuUrl;
            }
            catch (Exception)
            {
                // Any failure during loading ends here: the loading indicator is hidden and a
                // generic error shows for 2000 ms.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
                return;
            }
            UserDialogs.Instance.HideLoading();
        }

        bool CanSave()
        {
            return true;
        }

        async void Save()
        {
            UserDialogs.Instance.ShowLoading(AppResources.Saving);
            // When validation fails, ValidateInputs has already hidden the loading indicator and
            // shown the messages, so nothing more happens here.
            if  (ValidateInputs())
            {
                var errors = new List<string>();
                try
                {
                    var endUserLoyaltyService = new Dordatro.Mobile.Loyalty.EndUserLoyaltyService(Configuration.Instance.LoyaltyUrl, App.Instance.AuthenticationProvider, App.Instance.PerformanceCollector);
                    // Recomputed against the person's current Email and Mobile, so "inexisting"
                    // means no opt-out was loaded for the contact value being saved.
                    var isEmailOptoutInexisting = optouts.FirstOrDefault(o => o.Media == Media.Email && o.MeanOfContact.Equals(person.Email, StringComparison.OrdinalIgnoreCase)) == null;
                    var isMobileOptoutInexisting = optouts.FirstOrDefault(o => o.Media == Media.Sms && o.MeanOfContact.Equals(person.Mobile, StringComparison.OrdinalIgnoreCase)) == null;
                    var isVocalMessageOptoutInexisting = optouts.FirstOrDefault(o => o.Media == Media.Voicemail && o.MeanOfContact.Equals(person.Mobile, StringComparison.OrdinalIgnoreCase)) == null;
                    // Steps run in order: opt-outs, then card number, then the person update. An
                    // exception at any step skips the rest, but calls that already completed stay
                    // applied.
                    await UpdateOptout(isEmailActive, isEmailOptoutInexisting, Media.Email);
                    await UpdateOptout(isSMSActive, isMobileOptoutInexisting, Media.Sms);
                    await UpdateOptout(isVocalMessageActive, isVocalMessageOptoutInexisting, Media.Voicemail);
                    // SetPhysicalCardNumber returns null on success or when it has nothing to do,
                    // so the list may hold nulls next to messages.
                    errors.Add(await SetPhysicalCardNumber(endUserLoyaltyService));
                    await customerMasterService.UpdatePerson(Dordatro.Mobile.CustomerMaster.DordatroEventSource.User, Configuration.Instance.Brand, Person);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.ShowError("Une erreur est survenue :(", 2000);
                    return;
                }
                UserDialogs.Instance.HideLoading();
                // Only non-empty entries count as errors, so a list holding only nulls leads to
                // the success message.
                if (errors.Any(s => !String.IsNullOrEmpty(s))) {
                    UserDialogs.Instance.ShowError(string.Join(Environment.NewLine, errors), 2000);
                }
                else
                {
                    UserDialogs.Instance.ShowSuccess("Modifications enregistrées !", 2000);
                }
            }
        }

        /// <summary>
        /// For each sign-up field, looks for a property that Person itself declares with the same
        /// name, ignoring case. Fields with no matching property are skipped. A required field
        /// fails when its value is null or its ToString() is empty. For example, a required field
        /// "email" labelled "E-mail" with a null Email adds FieldRequired formatted with "E-mail"
        /// plus a newline.
        /// </summary>
        bool ValidateInputs()
        {
            bool valid = true;
            string errorMessage = null;
            var personProperties = typeof(Person).GetTypeInfo().DeclaredProperties;
            // With no cached fields the loop does not run, and every person passes.
            foreach (var signUpField in SignUpManager.Instance.SignUpFields ?? Enumerable.Empty<SignUpField>())
            {
               var property = personProperties.FirstOrDefault(p => p.Name.Equals(signUpField.Field, StringComparison.OrdinalIgnoreCase));
               if (property != null)
               {
                   var value = property.GetValue(person);
                   if (signUpField.Required)
                   {
                       if (value == null || String.IsNullOrEmpty(value.ToString()))
                       {
                           valid = false;
                           // errorMessage starts as null; concatenating onto null yields just the
                           // appended text, so the first message has no leading separator.
                           errorMessage += String.Format(AppResources.FieldRequired, signUpField.Label) + Environment.NewLine;
                       }
                   }
               }
            }
            // The loading indicator is hidden only on failure; on success Save keeps it up and
            // hides it later.
            if (!valid)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.ShowError(errorMessage, 2000);
            }
            return valid;
        }

        async Task<string> SetPhysicalCardNumber(EndUserLoyaltyService endUserLoyaltyService)
        {
            // Submits only a non-empty number that differs from the one loaded with the person, so
            // an unchanged number makes no call.
            if (!String.IsNullOrEmpty(PhysicalCardNumber) && PhysicalCardNumber != Person.Loyalty.PhysicalCardNumber)
            {
                try
                {
                    await endUserLoyaltyService.SetPhysicalCardNumber(PhysicalCardNumber);
                    return null;
                }
                catch (Exception)
                {
                    // The failure becomes a message instead of an exception, so Save still goes on
                    // to update the person.
                    return "Impossible d'enregistrer le numéro de carte physique";
                }
            }
            return null;
        }

        /// <summary>
        /// actual is the wanted active state and previous is true when no opt-out exists, meaning
        /// the channel is currently active. Only a mismatch calls the service: actual true with
        /// previous false removes the opt-out, and actual false with previous true sets one.
        /// </summary>
        async Task UpdateOptout(bool actual, bool previous, Media media)
        {
            if (actual != previous)
            {
                if (actual)
                {
                    await customerMasterService.RemoveOptout(media);
                }
                else
                {
                    await customerMasterService.SetOptout(media);
                }

            }

        }

        void ChangePassword()
        {
            // This guard is needed because the command is built without a can-execute check.
            if (!ShowPasswordChange)
                return;
            // Navigation is pushed onto the main thread.
            Device.BeginInvokeOnMainThread(async () => await App.Instance.PushViewAsync(new ChangePasswordView()));
        }

        async void ShowHobbies()
        {
            await App.Instance.PushViewAsync(new HobbiesView());
        }

        async void Disconnect()
        {
            // The authentication provider disconnects first, and the app is told about the
            // disconnection only after that finishes.
            await App.Instance.AuthenticationProvider.Disconnect();
            await App.Instance.OnUserDisconnecting();
        }

        void ShowGCU()
        {
            // A null or empty GCU, for example when OnLoad failed before reaching it, does
            // nothing.
            if (!string.IsNullOrEmpty(GCU))
                Device.OpenUri(new Uri(GCU));
        }
    }
}
