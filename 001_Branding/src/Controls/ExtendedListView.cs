/*
 * ListView with a bindable IsSelectionEnabled flag that defaults to false.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
	public class ExtendedListView : ListView
	{
		public ExtendedListView()
		{
		}

        public bool IsSelectionEnabled
        {
            get => (bool)GetValue(IsSelectionEnabledProperty);
            set => SetValue(IsSelectionEnabledProperty, value);
        }

        /// <summary>
        /// Two-way, so a change made on the control flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsSelectionEnabledProperty = BindableProperty.Create(
            nameof(IsSelectionEnabled), typeof(bool), typeof(ExtendedListView), default(bool), BindingMode.TwoWay,
            null, null, null, null);
    }
}
