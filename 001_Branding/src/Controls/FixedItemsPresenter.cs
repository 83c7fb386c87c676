/*
 * Shows each item of a bound collection as a view built from ItemTemplate, stacked vertically,
 * with a tap that runs ItemTappedCommand with that item as its parameter. Setting ItemsSource or
 * ItemTemplate clears the children and rebuilds them through UpdateView. UpdateView also
 * subscribes to change events when the source raises them, and OnCollectionChanged then keeps the
 * children in step. All item views are created at once, with no reuse of views between items.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Branding.Controls
{
    public class FixedItemsPresenter : StackLayout
    {
        /// <summary>
        /// Every assignment, from code or from a binding, goes through OnItemsSourceChanged, which
        /// rebuilds the children.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(propertyName: nameof(ItemsSource),
                                    returnType: typeof(IEnumerable),
                                    declaringType: typeof(FixedItemsPresenter),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: OnItemsSourceChanged);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(propertyName: nameof(ItemTemplate),
                                    returnType: typeof(DataTemplate),
                                    declaringType: typeof(FixedItemsPresenter),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: OnItemTemplateChanged);

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// There is no change callback. The command is copied into each tap recognizer when that
        /// item's view is created, so a command set later does not reach views already shown; they
        /// keep the earlier value, which may be null.
        /// </summary>
        public static readonly BindableProperty ItemTappedCommandProperty =
        BindableProperty.Create(propertyName: nameof(ItemTappedCommand),
                                returnType: typeof(ICommand),
                                declaringType: typeof(FixedItemsPresenter),
                                defaultBindingMode: BindingMode.TwoWay);

        public ICommand ItemTappedCommand
        {
            get { return (ICommand)GetValue(ItemTappedCommandProperty); }
            set { SetValue(ItemTappedCommandProperty, value); }
        }

        /// <summary>
        /// Vertical is only the starting value; Orientation can still be changed afterwards, for
        /// example from XAML.
        /// </summary>
        public FixedItemsPresenter()
        {
            Orientation = StackOrientation.Vertical;
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var presenter = bindable as FixedItemsPresenter;

            if (presenter == null)
            {
                return;
            }

            // The presenter detaches from the old collection first, so that collection's later
            // changes no longer add children here.
            if (oldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)oldValue).CollectionChanged -= presenter.OnCollectionChanged;
            }

            var collection = newValue as IEnumerable;

            // The children are cleared before the null check, so setting ItemsSource to null
            // leaves the presenter empty.
            presenter.Children.Clear();

            if (newValue == null)
            {
                return;
            }

            UpdateView(presenter, collection);
        }

        private static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var presenter = bindable as FixedItemsPresenter;

            if (presenter == null)
            {
                return;
            }

            // Re-runs against the current ItemsSource, in place of the old template's children; a
            // null source or template adds nothing.
            presenter.Children.Clear();
            UpdateView(presenter, presenter.ItemsSource);
        }

        /// <summary>
        /// Both property callbacks share this path. It subscribes before adding the items, so items
        /// added to the collection from then on are shown too.
        /// </summary>
        private static void UpdateView(FixedItemsPresenter presenter, IEnumerable items)
        {
            if (presenter == null || items == null)
            {
                return;
            }

            if (items is INotifyCollectionChanged)
            {
                RegisterForNotifyCollectionChangedEvent(presenter, (INotifyCollectionChanged)items);
            }

            AddItemsInPresenter(presenter, items);
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription.
        /// OnItemTemplateChanged calls UpdateView again on the same source; without the removal the
        /// handler would be attached twice, and each later Add would create two views per item.
        /// </summary>
        private static void RegisterForNotifyCollectionChangedEvent(FixedItemsPresenter presenter, INotifyCollectionChanged collection)
        {
            collection.CollectionChanged -= presenter.OnCollectionChanged;
            collection.CollectionChanged += presenter.OnCollectionChanged;
        }

        /// <summary>
        /// Only Reset and Add change the children; other actions, such as Remove, Replace or Move,
        /// leave them as they are. New items are always appended after the existing children, and
        /// the event's starting index is not used. For example, inserting at index 0 of a
        /// three-item collection makes the new view the fourth child.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Children.Clear();
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                AddItemsInPresenter(this, e.NewItems);
            }
        }

        /// <summary>
        /// With no template, nothing is added, but any subscription stays in place. Setting a
        /// template later rebuilds every item through OnItemTemplateChanged.
        /// </summary>
        private static void AddItemsInPresenter(FixedItemsPresenter presenter, IEnumerable items)
        {
            if (presenter.ItemTemplate == null)
            {
                return;
            }

            foreach (var item in items)
            {
                // A template whose content is not a View is skipped, and nothing signals that.
                var content = presenter.ItemTemplate.CreateContent() as View;

                if (content != null)
                {
                    // Each view's bindings resolve against its own item, which is also passed to
                    // the command when the view is tapped.
                    content.BindingContext = item;
                    content.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = presenter.ItemTappedCommand,
                        CommandParameter = item,
                    });
                    presenter.Children.Add(content);

                }
            }
        }
    }
}
