/*
 * ImageCell whose CustomAutomationId is copied into AutomationId by both the setter and the change
 * callback, so values set through bindings also reach AutomationId.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
	public class ScaleImageCell : ImageCell
	{

        public string CustomAutomationId
        {
            get { return (string)GetValue(CustomAutomationIdProperty); }
            set {
                SetValue(CustomAutomationIdProperty, value);
                this.AutomationId = value;
            }
        }

        public static readonly BindableProperty CustomAutomationIdProperty =
            BindableProperty.Create("CustomAutomationId", typeof(string), typeof(ScaleImageCell), "", BindingMode.TwoWay,
                propertyChanged: OnCustomAutomationIdChanged);

        /// <summary>
        /// Runs only when the value actually changes, so setting the empty default again leaves
        /// AutomationId untouched.
        /// </summary>
        static void OnCustomAutomationIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable == null) return;
            ((ScaleImageCell)bindable).AutomationId = (string)newValue;
        }
    }
}
