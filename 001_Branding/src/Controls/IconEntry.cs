/*
 * Entry with a two-way bindable Icon string that is null by default.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
	public class IconEntry : Entry
	{
		public IconEntry()
		{
		}

        //Path of the icon image

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Registered under the literal name Icon, which matches the property, so change
        /// notifications carry that name.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create("Icon", typeof(string), typeof(IconEntry), default(string), BindingMode.TwoWay);


    }
}
