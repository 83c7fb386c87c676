using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Branding.Behaviors
{
    /// <summary>
    /// Checks the control it is attached to each time its value changes; IsValid is bindable and
    /// IsValidChanged tells when it flips. An error message given by the caller (a server's answer)
    /// makes the value invalid until it is changed.
    /// </summary>
    public abstract class ValidatorBehavior<T> : Behavior<T>, IValidator where T : BindableObject
    {
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ValidatorBehavior<T>), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ValidatorBehavior<T>)bindable).IsValidChanged?.Invoke(bindable, EventArgs.Empty));

        public static readonly BindableProperty ErrorMessageProperty = BindableProperty.Create(nameof(ErrorMessage), typeof(string), typeof(ValidatorBehavior<T>),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue != null)
                    ((ValidatorBehavior<T>)bindable).IsValid = false;
            });

        public event EventHandler IsValidChanged;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += OnControlPropertyChanged;
            IsValid = Validate(bindable);
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.PropertyChanged -= OnControlPropertyChanged;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>The property of the control whose changes are checked.</summary>
        protected abstract string ValueProperty { get; }

        protected abstract bool Validate(T control);

        private void OnControlPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ValueProperty)
                IsValid = Validate((T)sender);
        }
    }

    /// <summary>Checks an entry's text; an empty text is valid only when the field is optional.</summary>
    public abstract class EntryValidator : ValidatorBehavior<Entry>
    {
        protected EntryValidator(bool required)
        {
            Required = required;
        }

        public bool Required { get; }

        protected override string ValueProperty => Entry.TextProperty.PropertyName;

        protected override bool Validate(Entry control)
        {
            var text = control.Text?.Trim();
            return string.IsNullOrEmpty(text) ? !Required : IsValidText(text);
        }

        protected virtual bool IsValidText(string text) => true;
    }

    public class RequiredValidator : EntryValidator
    {
        public RequiredValidator() : base(true)
        {
        }
    }

    public class UsernameValidator : EntryValidator
    {
        public UsernameValidator() : base(true)
        {
        }
    }

    /// <summary>At least one lower case, one upper case, one number and 8 characters.</summary>
    public class PasswordValidator : EntryValidator
    {
        public PasswordValidator() : base(true)
        {
        }

        protected override bool IsValidText(string text) =>
            text.Length >= 8 && text.Any(char.IsLower) && text.Any(char.IsUpper) && text.Any(char.IsDigit);
    }

    public class EmailValidator : EntryValidator
    {
        public EmailValidator(bool required) : base(required)
        {
        }

        protected override bool IsValidText(string text) => Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>A phone number: digits, spaces and dots, with an optional leading +, 10 digits at least.</summary>
    public class MobileValidator : EntryValidator
    {
        public MobileValidator(bool required) : base(required)
        {
        }

        protected override bool IsValidText(string text) => Regex.IsMatch(text, @"^\+?[0-9 .]+$") && text.Count(char.IsDigit) >= 10;
    }

    /// <summary>A sponsor code is optional; when given it is letters, digits and dashes.</summary>
    public class SponsorCodeValidator : EntryValidator
    {
        public SponsorCodeValidator() : base(false)
        {
        }

        protected override bool IsValidText(string text) => Regex.IsMatch(text, "^[A-Za-z0-9-]+$");
    }

    public class SelectedItemValidator : ValidatorBehavior<Picker>
    {
        protected override string ValueProperty => Picker.SelectedItemProperty.PropertyName;

        protected override bool Validate(Picker control) => control.SelectedItem != null;
    }

    public class SwitchEnabledValidator : ValidatorBehavior<Switch>
    {
        protected override string ValueProperty => Switch.IsToggledProperty.PropertyName;

        protected override bool Validate(Switch control) => control.IsToggled;
    }
}
