/*
 * Provides two buttons: LinkButton, whose look is left to the platform's renderer, and
 * ToggleButton, a content view wrapping one centred Label. ToggleButton keeps its state in the
 * bindable IsToggled. Whether the state changes by a tap or by a binding, the property's change
 * callback repaints the background with the colour matching the new state. A tap flips the state
 * first and only then raises Click, so handlers already see the new value.
 */
using System;
using Xamarin.Forms;

namespace Branding.Controls
{
    /// <summary>A borderless button drawn as a link by the platform's renderer.</summary>
    public class LinkButton : Button
    {
    }

    /// <summary>A button that stays pressed: a tap flips IsToggled and its background, then raises Click.</summary>
    public class ToggleButton : ContentView
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(ToggleButton), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ToggleButton)bindable).UpdateBackground());

        private readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        private Color normalBackgroundColor;
        private Color toggledBackgroundColor;

        public ToggleButton()
        {
            Content = label;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                IsToggled = !IsToggled;
                Click?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
        }

        public event EventHandler Click;

        /// <summary>
        /// Text, TextStyle and TextColor pass straight through to the inner label; they are plain
        /// properties, not bindable ones.
        /// </summary>
        public string Text { get => label.Text; set => label.Text = value; }

        public Style TextStyle { get => label.Style; set => label.Style = value; }

        public Color TextColor { get => label.TextColor; set => label.TextColor = value; }

        /// <summary>
        /// Setting either colour repaints at once, so colours and IsToggled can be set in any
        /// order.
        /// </summary>
        public Color NormalBackgroundColor { get => normalBackgroundColor; set { normalBackgroundColor = value; UpdateBackground(); } }

        public Color ToggledBackgroundColor { get => toggledBackgroundColor; set { toggledBackgroundColor = value; UpdateBackground(); } }

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }

        private void UpdateBackground()
        {
            var color = IsToggled ? toggledBackgroundColor : normalBackgroundColor;
            // A colour left at default(Color) is never applied, and the view keeps its current
            // background; e.g. with only NormalBackgroundColor set, toggling on leaves the normal
            // colour shown.
            if (color != default(Color))
                BackgroundColor = color;
        }
    }
}
