// Stand-in for CarouselView.FormsPlugin: Xamarin.Forms 5's own CarouselView with the plugin's
// indicator settings and its PositionSelected event.
using System;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class CarouselViewControl : Xamarin.Forms.CarouselView
    {
        /// <summary>
        /// These settings are only stored here and nothing reads them, whereas the plugin draws its
        /// page indicators from them.
        /// </summary>
        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);
        public static readonly BindableProperty IndicatorsTintColorProperty = BindableProperty.Create(nameof(IndicatorsTintColor), typeof(Color), typeof(CarouselViewControl), Color.Default);
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Default);

        public CarouselViewControl()
        {
            PositionChanged += (sender, e) => PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = e.CurrentPosition });
        }

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public bool ShowIndicators { get => (bool)GetValue(ShowIndicatorsProperty); set => SetValue(ShowIndicatorsProperty, value); }

        public Color IndicatorsTintColor { get => (Color)GetValue(IndicatorsTintColorProperty); set => SetValue(IndicatorsTintColorProperty, value); }

        public Color CurrentPageIndicatorTintColor { get => (Color)GetValue(CurrentPageIndicatorTintColorProperty); set => SetValue(CurrentPageIndicatorTintColorProperty, value); }
    }
}
