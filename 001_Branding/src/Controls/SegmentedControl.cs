/*
 * Extends the tabbed page with bindable values for spacing and for the colors of the segment strip
 * and its selected segment. There are three spacings: top and bottom start at 20, and content
 * spacing starts at 10. There are six colors: the top background, border and segment background
 * start as white, while the text, selected background and selected text start as blue. The class
 * only stores these values. Each property binds two-way unless a binding sets a different mode, so
 * a value changed on the control is written back to its bound source.
 */
using Xamarin.Forms;

namespace Branding.Controls
{
    public class SegmentedControl : TabbedPage
    {
        /// <summary>
        /// The defaults are written as double literals, 20.0 rather than 20, so that they match the
        /// double return type.
        /// </summary>
        public static readonly BindableProperty TopSpacingProperty =
            BindableProperty.Create(propertyName: "TopSpacing",
                                    returnType: typeof(double),
                                    declaringType: typeof(SegmentedControl),
                                    defaultValue: 20.0,
                                    defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the spacing value stored in TopSpacingProperty.
        /// </summary>
        public double TopSpacing
        {
            get { return (double)GetValue(TopSpacingProperty); }
            set { SetValue(TopSpacingProperty, value); }
        }

        /// <summary>
        /// Like TopSpacing, this defaults to 20.0. The literal name must stay equal to the CLR
        /// property name, because change notifications carry this name.
        /// </summary>
        public static readonly BindableProperty BottomSpacingProperty =
       BindableProperty.Create(propertyName: "BottomSpacing",
                               returnType: typeof(double),
                               declaringType: typeof(SegmentedControl),
                               defaultValue: 20.0,
                               defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the spacing value stored in BottomSpacingProperty.
        /// </summary>
        public double BottomSpacing
        {
            get { return (double)GetValue(BottomSpacingProperty); }
            set { SetValue(BottomSpacingProperty, value); }
        }

        /// <summary>
        /// This is the only spacing that defaults to 10.0.
        /// </summary>
        public static readonly BindableProperty ContentSpacingProperty =
       BindableProperty.Create(propertyName: "ContentSpacing",
                               returnType: typeof(double),
                               declaringType: typeof(SegmentedControl),
                               defaultValue: 10.0,
                               defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the spacing value stored in ContentSpacingProperty.
        /// </summary>
        public double ContentSpacing
        {
            get { return (double)GetValue(ContentSpacingProperty); }
            set { SetValue(ContentSpacingProperty, value); }
        }

        /// <summary>
        /// This is the only property here that takes its name from nameof; the others spell the
        /// name as a literal.
        /// </summary>
        public static readonly BindableProperty TopBackgroundColorProperty =
            BindableProperty.Create(propertyName: nameof(TopBackgroundColor),
                                    returnType: typeof(Color),
                                    declaringType: typeof(SegmentedControl),
                                    defaultValue: Color.White,
                                    defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the color stored in TopBackgroundColorProperty; it starts as white.
        /// </summary>
        public Color TopBackgroundColor
        {
            get { return (Color)GetValue(TopBackgroundColorProperty); }
            set { SetValue(TopBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The border color starts as white, the same as the top background.
        /// </summary>
        public static readonly BindableProperty SegmentedControlBorderColorProperty =
        BindableProperty.Create(propertyName: "SegmentedControlBorderColor",
                                returnType: typeof(Color),
                                declaringType: typeof(SegmentedControl),
                                defaultValue: Color.White,
                                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the color stored in SegmentedControlBorderColorProperty.
        /// </summary>
        public Color SegmentedControlBorderColor
        {
            get { return (Color)GetValue(SegmentedControlBorderColorProperty); }
            set { SetValue(SegmentedControlBorderColorProperty, value); }
        }

        /// <summary>
        /// The unselected segment background also starts as white.
        /// </summary>
        public static readonly BindableProperty SegmentedControlBackgroundColorProperty =
        BindableProperty.Create(propertyName: "SegmentedControlBackgroundColor",
                                returnType: typeof(Color),
                                declaringType: typeof(SegmentedControl),
                                defaultValue: Color.White,
                                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the color stored in SegmentedControlBackgroundColorProperty.
        /// </summary>
        public Color SegmentedControlBackgroundColor
        {
            get { return (Color)GetValue(SegmentedControlBackgroundColorProperty); }
            set { SetValue(SegmentedControlBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The unselected text starts as blue, which contrasts with the white defaults above.
        /// </summary>
        public static readonly BindableProperty SegmentedControlTextColorProperty =
        BindableProperty.Create(propertyName: "SegmentedControlTextColor",
                                returnType: typeof(Color),
                                declaringType: typeof(SegmentedControl),
                                defaultValue: Color.Blue,
                                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the color stored in SegmentedControlTextColorProperty.
        /// </summary>
        public Color SegmentedControlTextColor
        {
            get { return (Color)GetValue(SegmentedControlTextColorProperty); }
            set { SetValue(SegmentedControlTextColorProperty, value); }
        }

        /// <summary>
        /// The selected segment background starts as blue.
        /// </summary>
        public static readonly BindableProperty SegmentedControlSelectedBackgroundColorProperty =
      BindableProperty.Create(propertyName: "SegmentedControlSelectedBackgroundColor",
                              returnType: typeof(Color),
                              declaringType: typeof(SegmentedControl),
                              defaultValue: Color.Blue,
                              defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the color stored in SegmentedControlSelectedBackgroundColorProperty.
        /// </summary>
        public Color SegmentedControlSelectedBackgroundColor
        {
            get { return (Color)GetValue(SegmentedControlSelectedBackgroundColorProperty); }
            set { SetValue(SegmentedControlSelectedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The selected text color also starts as blue.
        /// </summary>
        public static readonly BindableProperty SegmentedControlSelectedTextColorProperty =
     BindableProperty.Create(propertyName: "SegmentedControlSelectedTextColor",
                             returnType: typeof(Color),
                             declaringType: typeof(SegmentedControl),
                             defaultValue: Color.Blue,
                             defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Holds the color stored in SegmentedControlSelectedTextColorProperty.
        /// </summary>
        public Color SegmentedControlSelectedTextColor
        {
            get { return (Color)GetValue(SegmentedControlSelectedTextColorProperty); }
            set { SetValue(SegmentedControlSelectedTextColorProperty, value); }
        }
    }
}
