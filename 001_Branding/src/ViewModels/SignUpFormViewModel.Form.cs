/*
 * Turns the server's field definitions into form controls. Each control is paired with a
 * SignUpFieldValue, and the two are kept in step with FormLayout's children.
 */
using System.Collections.Generic;
using System.Linq;
using Dordatro.Mobile.CustomerMaster;
using Xamarin.Forms;

namespace Branding.ViewModels
{
    public partial class SignUpFormViewModel
    {
        /// <summary>One value per field of the form, in the form's order.</summary>
        private List<SignUpFieldValue> signUpFieldValues;

        /// <summary>
        /// Builds the form from the server's sign-up fields, ordered by Position: one control per
        /// field, filled with what was typed before leaving the form.
        /// </summary>
        private void CreateForm()
        {
            // Only the value list is cleared here, so FormLayout is expected to hold no field
            // controls when this runs.
            signUpFieldValues.Clear();
            var saved = SignUpManager.Instance.SignUpInformation.AdditionalData;
            // A null SignUpFields builds an empty form.
            foreach (var field in (SignUpFields ?? Enumerable.Empty<SignUpField>()).OrderBy(f => f.Position))
            {
                var fieldValue = new SignUpFieldValue
                {
                    Label = field.Label,
                    Field = field.Field,
                    Required = field.Required,
                    Position = field.Position,
                    Type = field.Type,
                    Values = field.Values ?? Enumerable.Empty<string>(),
                };
                // When nothing was saved for the field, savedValue is null and the control starts
                // empty.
                saved.TryGetValue(field.Field ?? "", out var savedValue);
                View view;
                switch (field.Type)
                {
                    case FieldType.Date:
                        fieldValue.Value = savedValue;
                        view = CreateDatePicker(fieldValue);
                        break;
                    case FieldType.StoreLocator:
                        // The saved store reference is matched against the loaded stores; with no
                        // match the value stays null.
                        fieldValue.Value = Stores.Cast<Store>().FirstOrDefault(s => s.Reference == savedValue as string);
                        view = CreateStoreLocator(fieldValue);
                        break;
                    case FieldType.Select:
                        view = CreateSelect(fieldValue);
                        // The picker is created first so the saved value can be matched against
                        // its items by Value; with no match LocalizedValue stays null.
                        fieldValue.LocalizedValue = ((IEnumerable<LocalizedValue>)((Picker)view).ItemsSource).FirstOrDefault(v => v.Value == savedValue as string);
                        break;
                    default:
                        fieldValue.Value = savedValue;
                        view = CreateEntry(fieldValue);
                        break;
                }
                // Value and control are added together, so both lists keep the same order.
                signUpFieldValues.Add(fieldValue);
                FormLayout.Children.Add(view);
            }
        }
    }
}
