/*
 * Builds a sign-up form at load time from the field descriptions held by SignUpManager, creating
 * one control per field that binds two-way to a SignUpFieldValue and, where needed, a validator
 * behavior whose IsValidChanged re-evaluates the sign-up command. SaveDataToSignupInformation
 * copies the entered values into the shared SignUpInformation. SignUp then calls the loyalty
 * service, picks an OAuth2 provider by the kind of sign-up information, retries fetching a token
 * and switches to the home page. Field errors returned by the API are written onto the matching
 * validators or onto SignUpManager. OnLoad must run, with FormLayout set, before the form is
 * usable, since it reads the culture and the stores the controls depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Branding.Behaviors;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Dordatro.Mobile;
using Dordatro.Mobile.CustomerMaster;
using Xamarin.Forms;
using Branding.Resources;
using GalaSoft.MvvmLight.Messaging;
using Branding.Messages;
using Branding.Controls;

namespace Branding.ViewModels
{
    using Configuration = Dordatro.Mobile.Configuration;
    public partial class SignUpFormViewModel : ViewModelBase, ILoadableViewModel
    {
        /// <summary>
        /// The is loading value.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Set in OnLoad and passed to every resource lookup in GetLocalizedLabel; before OnLoad it
        /// is null, which ResourceManager treats as the current UI culture.
        /// </summary>
        private CultureInfo currentCulture;

        public SignUpFormViewModel()
        {
            signUpFieldValues = new List<SignUpFieldValue>();
            // The command's enabled state is re-queried only when RaiseCanExecuteChanged is
            // called, from OnLoad and from each validator's IsValidChanged.
            SignUpCommand = new RelayCommand(SignUp, CanSignUp);

            // Used as the background of pickers and date pickers; only iOS is given a value here
            // (transparent), so other platforms keep the OnPlatform default.
            backgroundOnPlatform = new OnPlatform<Color>();
            backgroundOnPlatform.iOS = Color.Transparent;
        }
        /// <summary>
        /// Container the generated controls go into; it must be assigned before OnLoad, which
        /// clears it.
        /// </summary>
        public StackLayout FormLayout { get; set; }

        public IEnumerable<SignUpField> SignUpFields { get; private set; }

        public IList Stores { get; set; }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                Set(ref isLoading, value);
            }
        }

        public RelayCommand SignUpCommand { get; private set; }

        public Task OnLoad()
        {
            // The culture is fetched first because building the form calls GetLocalizedLabel,
            // which reads it.
            var localize = DependencyService.Get<ILocalize>();
            currentCulture = localize.GetCurrentCultureInfo();
            // Cleared so that loading again rebuilds the form instead of appending a second set of
            // controls.
            FormLayout.Children.Clear();
            SignUpFields = SignUpManager.Instance.SignUpFields;
            RaisePropertyChanged("SignUpFields");
            // Copied into a new list before the form is built, since store pickers use Stores as
            // their items source.
            Stores = new List<Store>(SignUpManager.Instance.Stores);
            CreateForm();
            // Re-evaluates CanSignUp now that the fields and their validators exist.
            SignUpCommand.RaiseCanExecuteChanged();

            return Task.FromResult(default(object));
        }

        /// <summary>
        /// Copies what has been entered so far into SignUpInformation, so it is kept after leaving
        /// this view.
        /// </summary>
        public void OnGoBack()
        {
            SaveDataToSignupInformation();
        }

        private bool CanSignUp()
        {
            return ValidateInputs();
        }

        /// <summary>
        /// Bindable holder for one form field's entered value; controls bind to Value, or to
        /// LocalizedValue for select fields, and the validator attached to the control is stored
        /// here for ValidateInputs.
        /// </summary>
        public class SignUpFieldValue : SignUpField, System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            private object _value;
            private LocalizedValue _localizedValue;

            public IEnumerable<LocalizedValue> LocalizedValues { get; set; }

            public LocalizedValue LocalizedValue
            {
                get
                {
                    return _localizedValue;
                }
                set
                {
                    // The setter also pushes the option's raw Value, so choosing a select option
                    // updates both properties; setting null clears Value.
                    if (_localizedValue != value)
                    {
                        _localizedValue = value;
                        RaisePropertyChanged("LocalizedValue");

                        Value = value?.Value;
                    }
                }
            }

            public object Value
            {
                get
                {
                    return _value;
                }
                set
                {
                    // On object this compares references, so assigning an equal but separately
                    // boxed value still raises a change.
                    if (_value != value)
                    {
                        _value = value;
                        RaisePropertyChanged("Value");
                    }
                }
            }

            public IValidator Validator { get; set; }

            protected void RaisePropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Pairs a translated label for display with the raw option value that is saved.
        /// </summary>
        public class LocalizedValue
        {
            public string Label { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// Rebuilds AdditionalData from the field values, skipping fields with no name or a null
        /// value.
        /// </summary>
        private void SaveDataToSignupInformation()
        {
            SignUpManager.Instance.SignUpInformation.AdditionalData.Clear();
            foreach (var item in signUpFieldValues)
            {
                if (!string.IsNullOrEmpty(item.Field) && item.Value != null)
                {
                    if (item.Type != FieldType.StoreLocator)
                    {
                        SignUpManager.Instance.SignUpInformation.AdditionalData.Add(item.Field, item.Value);
                    }
                    else
                    {
                        // A store field's Value is the Store chosen in its picker, so the saved
                        // entry is that store's Reference rather than the object.
                        SignUpManager.Instance.SignUpInformation.AdditionalData.Add(item.Field, ((Store)item.Value).Reference);

                    }
                }
            }
        }

        /// <summary>
        /// Runs as async void from SignUpCommand, so failures are handled in here; both catch
        /// blocks fall through to the reset at the end.
        /// </summary>
        private async void SignUp()
        {
            SaveDataToSignupInformation();

            UserDialogs.Instance.ShowLoading(AppResources.CreatingAccount, MaskType.Clear);

            OAuth2AuthenticationProvider provider = null;

            // Loyalty signup
            try
            {
                // Added after the clear in SaveDataToSignupInformation, so every sign-up attempt
                // starts without an earlier Brand entry.
                SignUpManager.Instance.SignUpInformation.AdditionalData.Add("Brand", Configuration.Instance.Brand);

                var result = await App.Instance.SDKLoyaltyService.SignUp(SignUpManager.Instance.SignUpInformation);

                // Stays false for username/password sign-up and becomes true for the social
                // providers; it is passed on to OnUserConnecting.
                bool autoConnect = false;

                
                // VELDETIX
                var info = SignUpManager.Instance.SignUpInformation as VeldetixSignUpInformation;
                // The provider depends on the runtime type of SignUpInformation: username and
                // password credentials, else a Facebook access token, else the Microsoft token.
                if (info != null)
                {
                    provider = new OAuth2UsernamePasswordAuthenticationProvider(Configuration.Instance.OAuthUrl,
                                                                                        Configuration.Instance.ClientId,
                                                                                        Configuration.Instance.ClientSecret,
                                                                                        info.ExternalId.Login,
                                                                                        info.ExternalId.Password);


                }
                else
                {


                    // SOCIAL
                    var facebookInfo = SignUpManager.Instance.SignUpInformation as FacebookSignUpInformation;
                    if (facebookInfo != null)
                    {
                        provider = new OAuth2ExternalProvividerAuthenticationProvider(Configuration.Instance.OAuthUrl,
                                                                           Configuration.Instance.ClientId,
                                                                           Configuration.Instance.ClientSecret,
                                                                           "facebook_finaluser",
                                                                           facebookInfo.AccessToken);
                    }
                    else
                    {
                        // Any information that is neither of the two kinds above is treated as the
                        // Microsoft kind.
                        var microsoftInfo = SignUpManager.Instance.SignUpInformation as MicrosoftSignUpInformation;
                        provider = new OAuth2ExternalProvividerAuthenticationProvider(Configuration.Instance.OAuthUrl,
                                                                                        Configuration.Instance.ClientId,
                                                                                        Configuration.Instance.ClientSecret,
                                                                                        "microsoft_finaluser",
                                                                                        microsoftInfo.Token);
                    }
                    autoConnect = true;
                }

                bool connected = false;
                // Counts failed token requests. Trace: failures on the first and second try each
                // wait one second; a third failure rethrows into the catch blocks below, so at
                // most three requests are made.
                int loginTry = 0;

                do
                {
                    try
                    {

                        // CRMLogin


                        await provider.GetAuthentiticationToken();

                        connected = true;
                    }
                    catch (Exception e)
                    {
                        loginTry++;

                        if (loginTry >= 3)
                        {
                            throw e;
                        }

                        await Task.Delay(1000);

                    }
                } while (!connected && loginTry < 3);

                // Reached only once a token was obtained, handing the provider to the app's
                // connection step.
                await App.Instance.OnUserConnecting(provider, autoConnect);


                // Page replacement and the navigation message are posted to the main thread
                // because this method may resume elsewhere after the awaits.
                Device.BeginInvokeOnMainThread(() =>
                {
                    App.Instance.SetRootPage(new BrandingPage());
                    Messenger.Default.Send(new ShowViewMessage(typeof(Views.HomeView)));

                });

                UserDialogs.Instance.HideLoading();

                provider = null;
            }
            catch (VeldetixAPIErrorException exception) when (exception.APIError?.Messages != null)
            {
                if (exception.APIError != null)
                {
                    if (exception.APIError.Messages != null)
                    {
                        // Set when an error names a field that is not on this form.
                        bool setNavigationError = false;

                        foreach (var error in exception.APIError.Messages)
                        {
                            // Matches API field names to form fields ignoring case; FirstOrDefault
                            // yields null when the error concerns a field not on the form.
                            var field = signUpFieldValues.Where(s => s.Field.Equals(error.Field, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (field != null)
                            {
                                // Validator is null for optional fields without a validator, so an
                                // error on such a field is shown on its own.
                                if (field.Validator != null)
                                    field.Validator.ErrorMessage = GetLocalizedLabel(error.Message);
                                else
                                    UserDialogs.Instance.ShowError(GetLocalizedLabel(error.Message), 2000);
                            }
                            else
                            {
                                // Credential errors are stored on SignUpManager; these and any
                                // other unmatched field lead to navigating back after the loop.
                                if ("ExternalId.Login".Equals(error.Field, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    SignUpManager.Instance.LoginError = GetLocalizedLabel(error.Message);
                                }
                                else if ("ExternalId.Password".Equals(error.Field, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    SignUpManager.Instance.PasswordError =GetLocalizedLabel(error.Message);
                                }
                                setNavigationError = true;
                            }
                        }

                        // Pops once, however many unmatched errors there were.
                        if (setNavigationError)
                        {
                            await App.Instance.PopViewAsync();
                        }
                    }

                }

            }
            catch (Exception)
            {
                // Any other failure, an API error without field messages included, ends here.
                // The alert strings are literal and not localized through AppResources.
                Device.BeginInvokeOnMainThread(async () => {
                    await App.Instance.MainPage.DisplayAlert("Erreur lors de l'inscription", "Erreur de l'authentification", "Fermer");
                });
            }

            // Hidden again here for the error paths.
            IsLoading = false;
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Creates a text entry bound two-way to Value, choosing keyboard and validator by the
        /// field name; the validator is stored on the field so ValidateInputs can check it.
        /// </summary>
        private View CreateEntry(SignUpFieldValue signUpFieldValue)
        {

            var label = GetLocalizedLabel(signUpFieldValue.Field);

            var entry = new Entry
            {
                AutomationId = signUpFieldValue.Field,
                Placeholder = label,
                BindingContext = signUpFieldValue
            };
            entry.SetBinding(Entry.TextProperty, "Value", BindingMode.TwoWay);


            // The style is looked up by key in the application resources.
            entry.SetValue(VisualElement.StyleProperty, App.Instance.Resources["NormalEntry"]);


            // Email and mobile validators receive the field's Required flag, while the other
            // branches add a RequiredValidator only for required fields.
            if ("email".Equals(signUpFieldValue.Field, StringComparison.OrdinalIgnoreCase))
            {
                entry.Keyboard = Keyboard.Email;

                var behavior = new EmailValidator(signUpFieldValue.Required);
                behavior.IsValidChanged += OnValidatorIsValidChanged;
                entry.Behaviors.Add(behavior);
                signUpFieldValue.Validator = behavior;

            }
            else if ("mobile".Equals(signUpFieldValue.Field, StringComparison.OrdinalIgnoreCase))
            {
                entry.Keyboard = Keyboard.Telephone;

                var behavior = new MobileValidator(signUpFieldValue.Required);
                behavior.IsValidChanged += OnValidatorIsValidChanged;
                entry.Behaviors.Add(behavior);
                signUpFieldValue.Validator = behavior;
            }

            else if ("firstName".Equals(signUpFieldValue.Field, StringComparison.OrdinalIgnoreCase) ||
                     "lastName".Equals(signUpFieldValue.Field, StringComparison.OrdinalIgnoreCase))
            {
                entry.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);

                if (signUpFieldValue.Required)
                {
                    var behavior = new RequiredValidator();
                    behavior.IsValidChanged += OnValidatorIsValidChanged;
                    entry.Behaviors.Add(behavior);
                    signUpFieldValue.Validator = behavior;
                }
            }
            else
            {
                if (signUpFieldValue.Required)
                {
                    var behavior = new RequiredValidator();
                    behavior.IsValidChanged += OnValidatorIsValidChanged;
                    entry.Behaviors.Add(behavior);
                    signUpFieldValue.Validator = behavior;
                }
            }

            if ("physicalCardNumber".Equals(signUpFieldValue.Field, StringComparison.OrdinalIgnoreCase))
            {
                var layout = new StackLayout() { Orientation = StackOrientation.Horizontal };
                layout.Children.Add(entry);

                var scanButton = new Button { Text = "Scn" };
            }

            // Checked after the chain above, so a required sponsorCode field carries both a
            // RequiredValidator and this one; Validator keeps only this last one, which is what
            // ValidateInputs consults.
            if ("sponsorCode".Equals(signUpFieldValue.Field, StringComparison.CurrentCultureIgnoreCase))
            {
                var behavior = new SponsorCodeValidator();
                behavior.IsValidChanged += OnValidatorIsValidChanged;
                entry.Behaviors.Add(behavior);
                signUpFieldValue.Validator = behavior;
            }


            return entry;
        }

        /// <summary>
        /// No validator is attached, so date fields never block CanSignUp.
        /// </summary>
        private View CreateDatePicker(SignUpFieldValue signUpFieldValue)
        {

            var control = new NullableDatePicker {
                AutomationId = signUpFieldValue.Field, BindingContext = signUpFieldValue,
                BackgroundColor = backgroundOnPlatform };
            control.SetBinding(NullableDatePicker.NullableDateProperty, "Value", BindingMode.TwoWay);

            return control;
        }

        private OnPlatform<Color> backgroundOnPlatform;

        /// <summary>
        /// Shows each store by LastName; SelectedItem binds to Value, so Value holds the Store
        /// object that SaveDataToSignupInformation converts to its Reference.
        /// </summary>
        private View CreateStoreLocator(SignUpFieldValue signUpFieldValue)
        {
            var picker = new Picker
            {
                BindingContext = signUpFieldValue,
                AutomationId = signUpFieldValue.Field,
                BackgroundColor = backgroundOnPlatform
                 
            };
            picker.ItemsSource = Stores;
            picker.ItemDisplayBinding = new Binding("LastName", BindingMode.OneWay);
            picker.SetBinding(Picker.SelectedItemProperty, "Value", BindingMode.TwoWay);
            if (signUpFieldValue.Required)
            {
                // Like the other validators, IsValidChanged refreshes CanSignUp.
                var behavior = new SelectedItemValidator();
                behavior.IsValidChanged += OnValidatorIsValidChanged;
                picker.Behaviors.Add(behavior);
                signUpFieldValue.Validator = behavior;
            }
            return picker;
        }

        /// <summary>
        /// Builds a picker from the field's Values list, showing localized labels while keeping the
        /// raw values.
        /// </summary>
        private View CreateSelect(SignUpFieldValue signUpFieldValue)
        {

            var picker = new Picker
            {
                BindingContext = signUpFieldValue,
                AutomationId = signUpFieldValue.Field,
                BackgroundColor = backgroundOnPlatform
            };

            var values = new List<LocalizedValue>();

            foreach (var value in signUpFieldValue.Values)
            {
                // Example: a value with no resource under its own name or with the SignUp_ prefix
                // is shown as the value text itself.
                values.Add(new LocalizedValue { Label = GetLocalizedLabel(value), Value = value });

            }

            picker.ItemsSource = values;
            picker.ItemDisplayBinding = new Binding("Label", BindingMode.OneWay);
            // Binding to LocalizedValue rather than Value lets its setter copy the raw option
            // value into Value, which is what gets saved.
            picker.SetBinding(Picker.SelectedItemProperty, "LocalizedValue", BindingMode.TwoWay);

            if (signUpFieldValue.Required)
            {
                var behavior = new SelectedItemValidator();
                behavior.IsValidChanged += OnValidatorIsValidChanged;
                picker.Behaviors.Add(behavior);
                signUpFieldValue.Validator = behavior;
            }

            return picker;
        }

        /// <summary>
        /// Shared handler for every validator's IsValidChanged, so the sign-up button follows
        /// validity as the user types or picks.
        /// </summary>
        void OnValidatorIsValidChanged(object sender, EventArgs e)
        {
            SignUpCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns false at the first failing field, and true when all pass or the list is empty;
        /// fields without a validator never fail here.
        /// </summary>
        private bool ValidateInputs()
        {

            foreach (var signupFieldValue in signUpFieldValues)
            {
                if (signupFieldValue != null)
                {
                    // For pickers the check is on Value directly instead of on the validator's
                    // IsValid.
                    if (signupFieldValue.Validator is SelectedItemValidator)
                    {
                        if (signupFieldValue.Required && signupFieldValue.Value == null)
                        {
                            return false;
                        }
                    }
                    else if (signupFieldValue.Validator is SwitchEnabledValidator)
                    {
                        // Value is unboxed as bool, so a switch field is expected to hold a
                        // boolean and must be on to pass.
                        if (!(bool)signupFieldValue.Value)
                        {
                            return false;
                        }
                    }
                    else if (signupFieldValue.Validator != null &&
                        !signupFieldValue.Validator.IsValid)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Looks a key up in AppResources in this order: the key itself, two known API messages
        /// mapped to fixed resources, the key prefixed with SignUp_, and finally the key returned
        /// unchanged.
        /// </summary>
        private string GetLocalizedLabel(string key)
        {
            string result;

            result = AppResources.ResourceManager.GetString(key, currentCulture);

            // An empty resource string counts as missing, the same as no resource.
            if (string.IsNullOrEmpty(result))
            {

                // These message checks run only when no resource exists under the message text
                // itself.
                if ("The login already exists".Equals(key, StringComparison.CurrentCulture))
                {

                    return AppResources.LoginAlreadyExists;
                }
                if ("Your password must contain at least one lower case, one upper case, one number and at least 8 characters".Equals(key, StringComparison.CurrentCultureIgnoreCase))
                {
                    return AppResources.InvalidPasswordFormat;
                }

                // Example: key "email" with no resource named email tries "SignUp_email"; if that
                // is also missing or empty, "email" is returned.
                result = AppResources.ResourceManager.GetString("SignUp_" + key, currentCulture);
                if (string.IsNullOrEmpty(result))
                {
                    result = key;
                }
            }

            return result;
        }

    }
}
