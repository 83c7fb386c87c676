/*
 * A horizontally scrolling strip that builds one view per item from ItemsSource and ItemTemplate
 * and sizes the views so that ItemsShowing of them fill the page width. A change to ItemsSource,
 * ItemTemplate or ItemsShowing, and any property change on an item, clears the stack layout and
 * rebuilds every child through UpdateView. Item width and height are worked out only when
 * ItemsShowing changes. They use the page width kept in the static appWidth, which any instance's
 * constructor records. Setting ItemsShowing after items are shown rebuilds them with the new size.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;

namespace Branding.Controls
{
    public partial class ItemsPresenter : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsPresenter), default(IEnumerable), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsPresenter), default(DataTemplate), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnItemTemplateChanged);

        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(ItemsPresenter), defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty ItemsShowingProperty =
            BindableProperty.Create(nameof(ItemsShowing), typeof(double), typeof(ItemsPresenter), 0.0, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnItemShowingChanged);

        readonly WeakEventManager weakEventManager;

        /// <summary>
        /// Static, so every instance shares the last page width recorded by any constructor. It
        /// stays zero until a page with a positive width exists when an instance is built.
        /// </summary>
        static double appWidth;

        /// <summary>
        /// Both stay zero until ItemsShowing is set to a positive value while appWidth is known. At
        /// zero, UpdateView leaves the item views at their template sizes.
        /// </summary>
        double itemWidth;
        double itemHeight;
        double itemRatio;

        public ItemsPresenter()
        {
            InitializeComponent();
            weakEventManager = new WeakEventManager();

            Orientation = ScrollOrientation.Horizontal;

            // A page not laid out yet (or none) has no width: the last known one stays.
            if (Xamarin.Forms.Application.Current.MainPage?.Width > 0)
                appWidth = Xamarin.Forms.Application.Current.MainPage.Width;
            // Width-to-height ratio used when itemHeight is derived from itemWidth.
            itemRatio = 1.5;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        public double ItemsShowing
        {
            get { return (double)GetValue(ItemsShowingProperty); }
            set { SetValue(ItemsShowingProperty, value); }
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ItemsPresenter thisItemsView = bindable as ItemsPresenter;

            if (thisItemsView == null)
                return;

            IEnumerable newValueAsEnumerable = newValue as IEnumerable;

            // The old items stop rebuilding this strip.
            if (oldValue is IEnumerable oldItems)
                foreach (var item in oldItems.OfType<INotifyPropertyChanged>())
                    item.PropertyChanged -= thisItemsView.OnItemPropertyChanged;

            thisItemsView.stackLayout.Children.Clear();

            if (newValue == null)
                return;

            // A non-null value that isn't an IEnumerable reaches UpdateView as null, which returns
            // at once, so the strip stays empty.
            UpdateView(thisItemsView, newValueAsEnumerable);
        }

        private static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ItemsPresenter thisItemsView = bindable as ItemsPresenter;

            if (thisItemsView == null)
                return;

            thisItemsView.stackLayout.Children.Clear();
            UpdateView(thisItemsView, thisItemsView.ItemsSource);
        }

        private static void OnItemShowingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ItemsPresenter thisItemsView = bindable as ItemsPresenter;

            if (thisItemsView == null)
                return;

            // A zero or negative count, or no known page width, leaves the previous item size in
            // place but still rebuilds.
            if (thisItemsView.ItemsShowing > 0 && appWidth > 0)
            {
                // Spreads the page width, less the outer padding and the gaps between visible
                // items, over ItemsShowing items. For example, with appWidth 400, padding 10 and
                // 10, spacing 10 and ItemsShowing 3, the result is (400 - (20 + 20)) / 3 = 120.
                // The height is then 120 / 1.5 = 80.
                thisItemsView.itemWidth = (appWidth - (thisItemsView.stackLayout.Padding.Left + thisItemsView.stackLayout.Padding.Right +
                                                       thisItemsView.stackLayout.Spacing * (thisItemsView.ItemsShowing - 1))) / thisItemsView.ItemsShowing;

                thisItemsView.itemHeight = thisItemsView.itemWidth / thisItemsView.itemRatio;
            }

            thisItemsView.stackLayout.Children.Clear();
            UpdateView(thisItemsView, thisItemsView.ItemsSource);
        }

        private static void UpdateView(ItemsPresenter presenter, IEnumerable items)
        {
            // Nothing is built until both a source and a template are present, so property setting
            // order doesn't matter.
            if (presenter == null || items == null || presenter.ItemTemplate == null)
                return;

            DataTemplateSelector templateSelector = presenter.ItemTemplate as DataTemplateSelector;

            var count = 0;
            foreach (object item in items)
            {
                count++;

                // A DataTemplateSelector picks a template for each item; any other template is
                // used for every item.
                DataTemplate itemTemplate = templateSelector == null ? presenter.ItemTemplate : templateSelector.SelectTemplate(item, presenter);
                var itemView = itemTemplate.CreateContent() as View;

                if (itemView != null)
                {
                    itemView.BindingContext = item;
                    // The command is read when the view is built. ItemTappedCommand has no change
                    // callback, so a new command reaches existing views only on the next rebuild.
                    itemView.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = presenter.ItemTappedCommand,
                        CommandParameter = item
                    });

                    // Only templates containing a Grid named "itemImage" get sized. The view gets
                    // the width, and that grid gets the height.
                    var grid = itemView.FindByName<Grid>("itemImage");

                    if (grid != null && presenter.itemWidth != 0 && presenter.itemHeight != 0)
                    {
                        itemView.WidthRequest = presenter.itemWidth;
                        grid.HeightRequest = presenter.itemHeight;
                    }

                    presenter.stackLayout.Children.Add(itemView);

                    // Track the item's change of property to be able to update the view, once per item
                    if (item is INotifyPropertyChanged)
                    {
                        ((INotifyPropertyChanged)item).PropertyChanged -= presenter.OnItemPropertyChanged;
                        ((INotifyPropertyChanged)item).PropertyChanged += presenter.OnItemPropertyChanged;
                    }
                }
            }

            // When every item fits on screen, the stack is stretched to the page width minus
            // padding, plus one. For example, with appWidth 400 and padding 10 and 10, that is
            // 381.
            if (count != 0 && count <= presenter.ItemsShowing)
            {
                presenter.stackLayout.WidthRequest = appWidth + 1 - (presenter.stackLayout.Padding.Left + presenter.stackLayout.Padding.Right);
            }
        }

        /// <summary>
        /// Any change on any item rebuilds the whole strip. All handlers are removed first, and
        /// UpdateView attaches them again to the current items.
        /// </summary>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Stop tracking the items to prevent any leaking
            foreach (object item in ItemsSource)
            {
                if (item is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)item).PropertyChanged -= OnItemPropertyChanged;
            }

            stackLayout.Children.Clear();
            UpdateView(this, ItemsSource);
        }
    }
}
