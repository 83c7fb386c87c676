// Stand-in for the phone: it starts the app as Android does (the launcher activity, then the
// activity it starts), runs the main thread, and reads its screen as text. Each command acts as a
// user would and returns the screen that follows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Xamarin.Forms;
using ActionSheetArguments = Xamarin.Forms.Internals.ActionSheetArguments;
using AlertArguments = Xamarin.Forms.Internals.AlertArguments;
using PromptArguments = Xamarin.Forms.Internals.PromptArguments;
using Xamarin.Forms.Platform.Android;

namespace Device
{
    public class Phone
    {
        private static readonly TimeSpan Settle = TimeSpan.FromMilliseconds(300);
        private readonly System.Reflection.Assembly app = typeof(Branding.Droid.MainActivity).Assembly;
        private readonly Dictionary<object, View> carouselItems = new Dictionary<object, View>();

        /// <summary>A phone whose storage is the folder home: the app's files live in its Documents.</summary>
        public Phone(string home)
        {
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            System.Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(home));
            HttpTracker.Start();
            // The phone's language is the process's, as on Android.
            var culture = new System.Globalization.CultureInfo(Java.Util.Locale.Default.ToString().Replace('_', '-'));
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            System.Globalization.CultureInfo.CurrentCulture = culture;
            System.Globalization.CultureInfo.CurrentUICulture = culture;
            // A phone starts as a new process: the libraries' shared state starts afresh.
            Looper.Prepare();
            GalaSoft.MvvmLight.Messaging.Messenger.Reset();
            UserDialogs.Instance = new FormsUserDialogs();
            Plugin.Connectivity.CrossConnectivity.Current = new Plugin.Connectivity.DeviceConnectivity();
            Plugin.Media.CrossMedia.Current = new Plugin.Media.DeviceMedia();
            Plugin.Geolocator.CrossGeolocator.Current = new Plugin.Geolocator.DeviceGeolocator();
            Xamarin.Facebook.AccessToken.CurrentAccessToken = null;
            lock (NotificationManager.Posted)
                NotificationManager.Posted.Clear();
        }

        /// <summary>The longest a command waits for the app to settle.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>Anything the app threw on its main thread and did not catch.</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        /// <summary>Starts the app from its launcher activity.</summary>
        public string Start()
        {
            Android.App.Activity.Launch(app);
            Pump();
            // A screen that keeps no history (a splash) passes by itself: wait for what follows it.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // On Android the main thread runs by itself, so a splash moves on alone; here it runs
            // only inside Pump, so Start keeps pumping until an activity without NoHistory is
            // current or Timeout passes.
            while (IsPassing(Android.App.Activity.Current) && watch.Elapsed < Timeout)
            {
                Thread.Sleep(20);
                Pump();
            }
            return Screen();
        }

        private static bool IsPassing(Android.App.Activity activity) =>
            activity != null && (activity.GetType().GetCustomAttributes(typeof(ActivityAttribute), true).FirstOrDefault() as ActivityAttribute)?.NoHistory == true;

        public string Run(string line)
        {
            var command = line.Trim();
            var verb = command.Split(' ')[0];
            var rest = command.Substring(verb.Length).Trim();
            string problem = null;
            // Like a user, the phone waits a moment for what it is told to act on to show.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                if (problem != null)
                {
                    Thread.Sleep(100);
                    Pump();
                }
                problem = null;
                OnMainThread(() =>
                {
                    switch (verb)
                    {
                        case "tap": problem = Tap(rest); break;
                        case "type": problem = Type(rest); break;
                        case "answer": problem = Platform.Answer(rest, promptText) ? null : $"no open dialog has the button \"{rest}\""; break;
                        case "back": Android.App.Activity.Current?.OnBackPressed(); break;
                        case "open": problem = Open(rest); break;
                        // Firebase hands a message over while the main thread keeps running; here
                        // the main thread waits until every messaging service has returned.
                        case "push": Firebase.Messaging.FirebaseMessagingService.Deliver(app, new Firebase.Messaging.RemoteMessage("device", rest, null)).Wait(); break;
                        case "screen": break;
                        default: problem = $"unknown command \"{verb}\""; break;
                    }
                });
            }
            while (problem != null && problem.StartsWith("no") && watch.Elapsed < TimeSpan.FromSeconds(5));
            if (verb == "answer")
                promptText = null;
            Pump();
            return (problem == null ? "" : "! " + problem + "\n") + Screen();
        }

        private string promptText;

        private void OnMainThread(Action action)
        {
            Looper.MainLooper.Post(() =>
            {
                // An uncaught exception on Android's main thread ends the app's process; here it
                // is kept in Crashes and the main thread goes on, so the next screen reports it.
                try { action(); }
                catch (Exception e) { Crashes.Add(e); }
            });
            Pump();
        }

        /// <summary>Runs the main thread until the app has nothing left to do for a moment.</summary>
        public void Pump()
        {
            var looper = Looper.MainLooper;
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var idleSince = (TimeSpan?)null;
            while (watch.Elapsed < Timeout)
            {
                try { looper.RunPending(); }
                catch (Exception e) { Crashes.Add(e); }
                var timer = looper.NextTimer();
                var busy = looper.HasWork
                           || (looper.OperationsInFlight > 0 && Platform.Dialogs.Count == 0)
                           || HttpTracker.InFlight > 0
                           || (timer.HasValue && timer.Value < TimeSpan.FromMilliseconds(500));
                if (busy)
                    idleSince = null;
                else if (idleSince == null)
                    idleSince = watch.Elapsed;
                else if (watch.Elapsed - idleSince.Value > Settle)
                    return;
                Thread.Sleep(5);
            }
        }

        // ----- the screen -----

        public string Screen()
        {
            var text = new StringBuilder();
            if (Android.App.Activity.Current == null || Android.App.Activity.Current.IsFinishing)
                return "(the app is closed)\n";
            var chain = Platform.Chain;
            var leaf = chain.LastOrDefault(p => !(p is NavigationPage || p is MasterDetailPage) && !IsMaster(p, chain));
            if (leaf == null)
                return "(" + Android.App.Activity.Current.GetType().Name + ")\n";
            text.AppendLine($"== {(leaf.Parent is TabbedPage tabbed ? tabbed.Title : leaf.Title)} ==");
            var toolbar = ToolbarItems(leaf).Select(t => $"[{t.Text}]").ToList();
            if (chain.OfType<MasterDetailPage>().Any() && NavigationPage.GetHasNavigationBar(leaf))
                toolbar.Insert(0, "[menu]");
            if (toolbar.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" ", toolbar));
            var tabs = chain.OfType<TabbedPage>().LastOrDefault();
            if (tabs != null)
                text.AppendLine("tabs: " + string.Join(" ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"[{t.Title}]*" : $"[{t.Title}]")));
            Write(text, leaf, "");
            var master = chain.OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented)?.Master;
            if (master != null)
            {
                text.AppendLine("-- menu --");
                Write(text, master, "");
            }
            foreach (var dialog in Platform.Dialogs)
                text.AppendLine(Describe(dialog));
            if (UserDialogs.Instance is FormsUserDialogs dialogs)
            {
                if (dialogs.LoadingTitle != null)
                    text.AppendLine($"(loading: {dialogs.LoadingTitle})");
                foreach (var toast in dialogs.TakeToasts())
                    text.AppendLine($"(toast: {toast})");
            }
            foreach (var uri in Platform.OpenedUris)
                text.AppendLine($"(opened link: {uri})");
            Platform.OpenedUris.Clear();
            lock (NotificationManager.Posted)
            {
                foreach (var notification in NotificationManager.Posted)
                    text.AppendLine($"(notification: {notification.ContentTitle}: {notification.ContentText})");
                // Android keeps a posted notification until it is dismissed or cancelled; here
                // each is listed on one screen and then cleared.
                NotificationManager.Posted.Clear();
            }
            foreach (var crash in Crashes)
            {
                var cause = crash;
                while (cause.InnerException != null)
                    cause = cause.InnerException;
                text.AppendLine($"(the app failed: {cause.GetType().Name}: {cause.Message})");
                if (System.Environment.GetEnvironmentVariable("DEVICE_TRACE") != null)
                    text.AppendLine(cause.ToString());
            }
            Crashes.Clear();
            return text.ToString();
        }

        /// <summary>The page's toolbar items, with those of the tabbed page that holds it.</summary>
        private static IEnumerable<ToolbarItem> ToolbarItems(Page page) =>
            page == null ? Enumerable.Empty<ToolbarItem>() : (page.Parent is TabbedPage tabs ? tabs.ToolbarItems : Enumerable.Empty<ToolbarItem>()).Concat(page.ToolbarItems);

        private static bool IsMaster(Page page, IReadOnlyList<Page> chain) => chain.OfType<MasterDetailPage>().Any(m => m.Master == page);

        private static string Describe(object dialog)
        {
            switch (dialog)
            {
                case AlertArguments alert:
                    return $"[alert] {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]"));
                case ActionSheetArguments sheet:
                    return $"[choose] {sheet.Title}: " + string.Join(" ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).Select(b => $"[{b}]"));
                case PromptArguments prompt:
                    return $"[prompt] {prompt.Title}: {prompt.Message} <{prompt.Placeholder}> [{prompt.Accept}] [{prompt.Cancel}]";
                default:
                    return "[dialog]";
            }
        }

        private void Write(StringBuilder text, Element element, string indent)
        {
            foreach (var child in Children(element))
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                var line = Line(child);
                if (line != null)
                    text.AppendLine(indent + line);
                if (child is ListView list)
                    WriteRows(text, list, indent + "  ");
                else if (child is TableView table)
                    WriteTable(text, table, indent + "  ");
                else
                    Write(text, child, child is Layout && line != null ? indent + "  " : indent);
            }
        }

        private void WriteRows(StringBuilder text, ListView list, string indent)
        {
            var lastGroup = -1;
            foreach (var (group, index, cell) in Items(list))
            {
                if (group != lastGroup && list.GroupHeaderTemplate != null)
                    text.AppendLine(indent + Flatten(MakeCell(list, list.GroupHeaderTemplate, list.ItemsSource.Cast<object>().ElementAt(group))));
                lastGroup = group;
                text.AppendLine(indent + "- " + Flatten(cell));
            }
        }

        private void WriteTable(StringBuilder text, TableView table, string indent)
        {
            foreach (var section in table.Root)
            {
                if (!string.IsNullOrEmpty(section.Title))
                    text.AppendLine(indent + "# " + section.Title);
                foreach (var cell in section)
                {
                    var line = CellLine(cell);
                    if (line != null)
                        text.AppendLine(indent + line + (cell.IsEnabled ? "" : " (disabled)"));
                    else if (cell is ViewCell viewCell)
                        Write(text, viewCell, indent);
                }
            }
        }

        private static string CellLine(Cell cell)
        {
            switch (cell)
            {
                case EntryCell entry: return $"<{entry.Label}> = \"{entry.Text}\"";
                case SwitchCell toggle: return $"({(toggle.On ? "on" : "off")}) {toggle.Text}";
                case TextCell textCell: return $"[{textCell.Text}]";
                default: return null;
            }
        }

        private string Flatten(Cell cell)
        {
            if (cell is TextCell textCell)
                return textCell.Text;
            var row = new StringBuilder();
            if (cell is ViewCell viewCell)
                Write(row, viewCell, "");
            return string.Join(" | ", row.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        private readonly Dictionary<object, Cell> cells = new Dictionary<object, Cell>();

        /// <summary>A row of a grouped list, made from its template as the native list makes it.</summary>
        private Cell MakeCell(ListView list, DataTemplate template, object item)
        {
            var key = (template, item);
            if (!cells.TryGetValue(key, out var cell))
            {
                cell = (Cell)(template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template).CreateContent();
                cell.BindingContext = item;
                cell.Parent = list;
                cells[key] = cell;
            }
            return cell;
        }

        private IEnumerable<Element> Children(Element element)
        {
            if (element is Xamarin.Forms.CarouselView carousel)
            {
                var item = carousel.ItemsSource?.Cast<object>().ElementAtOrDefault(carousel.Position);
                if (item == null)
                    return Enumerable.Empty<Element>();
                if (!carouselItems.TryGetValue(item, out var view))
                {
                    view = (View)carousel.ItemTemplate.CreateContent();
                    view.BindingContext = item;
                    view.Parent = carousel;
                    carouselItems[item] = view;
                }
                return new[] { view };
            }
            return ((IElementController)element).LogicalChildren;
        }

        private static string Line(Element element)
        {
            switch (element)
            {
                case Button button:
                    return $"[{Caption(button)}]" + (button.IsEnabled ? "" : " (disabled)");
                case Entry entry:
                    return $"<{Name(entry, entry.Placeholder)}> = \"{(IsHidden(entry) ? new string('•', entry.Text?.Length ?? 0) : entry.Text)}\""
                           + (EyeOf(entry) != null ? " [eye]" : "") + (entry.IsEnabled ? "" : " (disabled)");
                case Editor editor:
                    return $"<{Name(editor, editor.Placeholder)}> = \"{editor.Text}\"";
                case SearchBar search:
                    return $"<{Name(search, search.Placeholder ?? "SearchBar")}> = \"{search.Text}\"";
                case Xamarin.Forms.Switch toggle:
                    return $"({(toggle.IsToggled ? "on" : "off")}) {Name(toggle, "Switch")}";
                case Picker picker:
                    var choices = picker.Items.Count > 0 ? picker.Items.Cast<string>() : (picker.ItemsSource?.Cast<object>().Select(picker.ItemDisplayBinding == null ? (Func<object, string>)(o => o?.ToString()) : o => Display(picker, o)) ?? Enumerable.Empty<string>());
                    return $"<{Name(picker, picker.Title ?? "Picker")}> = \"{(picker.SelectedIndex >= 0 ? choices.ElementAtOrDefault(picker.SelectedIndex) : "")}\" {{{string.Join(", ", choices)}}}";
                case DatePicker date:
                    return $"<{Name(date, "Date")}> = {(date is Branding.Controls.NullableDatePicker nullable && nullable.NullableDate == null ? "(none)" : date.Date.ToString("yyyy-MM-dd"))}";
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrWhiteSpace(text) ? null : text;
                case Branding.Controls.ToggleButton toggleButton:
                    return $"[{toggleButton.Text}] ({(toggleButton.IsToggled ? "on" : "off")})";
                case Xamarin.Forms.Maps.Map map:
                    var region = map.VisibleRegion == null ? "" : FormattableString.Invariant($"; around {map.VisibleRegion.Center.Latitude:0.####},{map.VisibleRegion.Center.Longitude:0.####} within {map.VisibleRegion.Radius.Meters:0} m");
                    return $"(map: {string.Join(", ", map.Pins.Select(p => p.Label))}{region})";
                case WebView web:
                    return $"(web page: {(web.Source as UrlWebViewSource)?.Url})";
                case Xamarin.Forms.CarouselView carousel:
                    var count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    return $"(page {carousel.Position + 1} of {count}: " + string.Join(" ", Enumerable.Range(1, count).Select(i => $"[page {i}]")) + ")";
                case ActivityIndicator busy when busy.IsRunning:
                    return "(busy)";
                case ZXing.Net.Mobile.Forms.ZXingBarcodeImageView barcode:
                    return barcode.Png == null ? "(no barcode)" : $"(barcode {barcode.BarcodeFormat}: {barcode.BarcodeValue})";
                case Image image when image.Source is StreamImageSource:
                    return "(picture)";
                default:
                    return null;
            }
        }

        private static string Display(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        /// <summary>A button's text, else its native view's (a renderer may write it), else its image's file.</summary>
        private static string Caption(Button button) =>
            (string.IsNullOrEmpty(button.Text) ? ((Platform.GetRenderer(button) as IVisualElementRenderer)?.NativeView as Android.Widget.TextView)?.Text ?? (button.ImageSource as FileImageSource)?.File : button.Text) ?? "button";

        private static string Name(VisualElement element, string fallback) => element.AutomationId ?? fallback;

        /// <summary>The drawable at the end of an entry's native field, where a show/hide eye sits.</summary>
        private static Android.Graphics.Drawables.Drawable EyeOf(Entry entry) =>
            (NativeViews.Find(entry) as Android.Widget.EditText)?.GetCompoundDrawables()[2];

        private static bool IsHidden(Entry entry)
        {
            if (!entry.IsPassword)
                return false;
            var native = NativeViews.Find(entry) as Android.Widget.EditText;
            return native == null || native.TransformationMethod != null;
        }

        // ----- acting -----

        private IEnumerable<Element> Visible()
        {
            var chain = Platform.Chain;
            var roots = new List<Element>();
            var leaf = chain.LastOrDefault(p => !(p is NavigationPage || p is MasterDetailPage) && !IsMaster(p, chain));
            if (leaf != null)
                roots.Add(leaf);
            var master = chain.OfType<MasterDetailPage>().FirstOrDefault(m => m.IsPresented)?.Master;
            if (master != null)
                roots.Insert(0, master);
            return roots.SelectMany(VisibleDescendants);
        }

        private IEnumerable<Element> VisibleDescendants(Element element)
        {
            foreach (var child in Children(element))
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                yield return child;
                if (child is ListView)
                    continue;
                if (child is TableView table)
                {
                    foreach (var viewCell in table.Root.SelectMany(section => section).OfType<ViewCell>())
                        foreach (var descendant in new Element[] { viewCell.View }.Concat(VisibleDescendants(viewCell.View)))
                            yield return descendant;
                    continue;
                }
                foreach (var descendant in VisibleDescendants(child))
                    yield return descendant;
            }
        }

        private static bool Matches(Element element, string target)
        {
            string text = null;
            switch (element)
            {
                case Button button: text = Caption(button); break;
                case Label label: text = label.FormattedText?.ToString() ?? label.Text; break;
                case Branding.Controls.ToggleButton toggle: text = toggle.Text; break;
            }
            return (text != null && string.Equals(text.Trim(), target, StringComparison.CurrentCultureIgnoreCase))
                   || (element is VisualElement visual && visual.AutomationId == target);
        }

        private string Tap(string target)
        {
            var chain = Platform.Chain;
            var masterDetail = chain.OfType<MasterDetailPage>().FirstOrDefault();
            var leafPage = chain.LastOrDefault(p => !(p is NavigationPage || p is MasterDetailPage) && !IsMaster(p, chain));
            if (target == "menu" && masterDetail != null)
            {
                masterDetail.IsPresented = true;
                return null;
            }
            var tab = chain.OfType<TabbedPage>().LastOrDefault()?.Children.FirstOrDefault(t => string.Equals(t.Title, target, StringComparison.CurrentCultureIgnoreCase));
            if (tab != null)
            {
                ((TabbedPage)tab.Parent).CurrentPage = tab;
                return null;
            }
            var toolbarItem = ToolbarItems(leafPage).FirstOrDefault(t => string.Equals(t.Text, target, StringComparison.CurrentCultureIgnoreCase));
            if (toolbarItem != null)
            {
                ((IMenuItemController)toolbarItem).Activate();
                return null;
            }
            if (target.EndsWith(" eye"))
            {
                var field = Visible().OfType<Entry>().FirstOrDefault(e => Key(e) == target.Substring(0, target.Length - 4));
                if (field != null && EyeOf(field) != null)
                {
                    var native = (Android.Widget.EditText)NativeViews.Find(field);
                    // On a device a touch comes as a down event followed by an up, each with x and
                    // y; here only an up is sent, at the field's right edge.
                    native.DispatchTouchEvent(new Android.Views.MotionEvent(Android.Views.MotionEventActions.Up, native.Width - 1));
                    return null;
                }
            }
            var carousel = Visible().OfType<Xamarin.Forms.CarouselView>().FirstOrDefault();
            if (carousel != null && target.StartsWith("page ") && int.TryParse(target.Substring(5), out var page))
            {
                carousel.Position = page - 1;
                return null;
            }
            var parts = target.Split(new[] { " / " }, StringSplitOptions.None);
            foreach (var list in Visible().OfType<ListView>())
            {
                foreach (var (group, index, cell) in Items(list))
                {
                    var row = cell is ViewCell viewCell ? new Element[] { viewCell.View }.Concat(VisibleDescendants(viewCell.View)).ToList() : new List<Element>();
                    if (parts.Length == 2 && row.Any(e => Matches(e, parts[0])) && row.OfType<Button>().FirstOrDefault(b => Matches(b, parts[1])) is Button inRow
                        || row.OfType<Button>().FirstOrDefault(b => Matches(b, target)) is Button rowButton && (inRow = rowButton) != null)
                    {
                        if (!inRow.IsEnabled)
                            return $"\"{target}\" is disabled";
                        ((IButtonController)inRow).SendClicked();
                        return null;
                    }
                    if (row.Any(e => Matches(e, target)) || (cell is TextCell textCell && textCell.Text == target))
                    {
                        if (group < 0)
                            list.NotifyRowTapped(index, cell);
                        else
                            list.NotifyRowTapped(group, index, cell);
                        return null;
                    }
                }
            }
            foreach (var table in Visible().OfType<TableView>())
            {
                foreach (var cell in table.Root.SelectMany(section => section))
                {
                    if (cell is TextCell textCell && string.Equals(textCell.Text, target, StringComparison.CurrentCultureIgnoreCase)
                        || cell is SwitchCell switchCell && string.Equals(switchCell.Text, target, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!cell.IsEnabled)
                            return $"\"{target}\" is disabled";
                        if (cell is SwitchCell toggleCell)
                            toggleCell.On = !toggleCell.On;
                        else
                            ((ITableViewController)table).Model.RowSelected(cell);
                        return null;
                    }
                }
            }
            var nth = System.Text.RegularExpressions.Regex.Match(target, @"^(.*) #(\d+)$");
            var element = nth.Success
                ? Visible().Where(e => Matches(e, nth.Groups[1].Value)).ElementAtOrDefault(int.Parse(nth.Groups[2].Value) - 1)
                : Visible().FirstOrDefault(e => Matches(e, target));
            if (element == null)
                return $"nothing on the screen reads \"{target}\"";
            if (element is VisualElement visual && !visual.IsEnabled)
                return $"\"{target}\" is disabled";
            if (element is Branding.Controls.FacebookConnectButton facebook && Platform.GetRenderer(facebook) is IVisualElementRenderer renderer
                && renderer.NativeView is Xamarin.Facebook.Login.Widget.LoginButton loginButton)
            {
                loginButton.PerformClick();
                return null;
            }
            if (element is Button button)
            {
                ((IButtonController)button).SendClicked();
                return null;
            }
            if (element is Xamarin.Forms.Switch toggle)
            {
                ((IElementController)toggle).SetValueFromRenderer(Xamarin.Forms.Switch.IsToggledProperty, !toggle.IsToggled);
                return null;
            }
            for (var tapped = element as View; tapped != null; tapped = tapped.Parent as View)
            {
                var tap = tapped.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped(tapped);
                    return null;
                }
            }
            return $"\"{target}\" can't be tapped";
        }

        /// <summary>A list's rows: group -1 when the list is not grouped.</summary>
        private IEnumerable<(int Group, int Index, Cell Cell)> Items(ListView list)
        {
            if (!list.IsGroupingEnabled)
            {
                var items = list.TemplatedItems;
                for (var i = 0; i < items.Count; i++)
                    yield return (-1, i, items[i]);
                yield break;
            }
            var groups = list.ItemsSource?.Cast<IEnumerable>().ToList() ?? new List<IEnumerable>();
            for (var g = 0; g < groups.Count; g++)
            {
                var members = groups[g].Cast<object>().ToList();
                for (var i = 0; i < members.Count; i++)
                    yield return (g, i, MakeCell(list, list.ItemTemplate, members[i]));
            }
        }

        private string Type(string rest)
        {
            var prompt = Platform.Dialogs.LastOrDefault() as PromptArguments;
            var inputs = Visible().OfType<VisualElement>().Where(e => e is InputView || e is Picker || e is DatePicker || e is SearchBar).ToList();
            foreach (var input in inputs.OrderByDescending(i => Key(i).Length))
            {
                var key = Key(input);
                if (key.Length == 0 || !rest.StartsWith(key + " ", StringComparison.CurrentCultureIgnoreCase) && !string.Equals(rest, key, StringComparison.CurrentCultureIgnoreCase))
                    continue;
                var value = rest.Length > key.Length ? rest.Substring(key.Length + 1) : "";
                if (!input.IsEnabled)
                    return $"\"{key}\" is disabled";
                var controller = (IElementController)input;
                switch (input)
                {
                    case Picker picker:
                        var choices = picker.Items.Count > 0 ? picker.Items.Cast<string>().ToList() : picker.ItemsSource.Cast<object>().Select(o => picker.ItemDisplayBinding == null ? o?.ToString() : Display(picker, o)).ToList();
                        var index = choices.FindIndex(c => string.Equals(c, value, StringComparison.CurrentCultureIgnoreCase));
                        if (index < 0)
                            return $"\"{key}\" has no choice \"{value}\"";
                        controller.SetValueFromRenderer(Picker.SelectedIndexProperty, index);
                        break;
                    case DatePicker date:
                        // On a device the date comes from a picker dialog; here it is parsed from
                        // the typed text in the invariant culture, and text that is not a date
                        // throws, which OnMainThread records as a crash.
                        controller.SetValueFromRenderer(DatePicker.DateProperty, DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
                        break;
                    case SearchBar search:
                        controller.SetValueFromRenderer(SearchBar.TextProperty, value);
                        break;
                    case InputView entry:
                        // A keyboard changes the text a character at a time and raises Completed
                        // only on its return key; here the whole value is set at once and
                        // Completed is raised for every Entry.
                        controller.SetValueFromRenderer(InputView.TextProperty, value);
                        (entry as Entry)?.SendCompleted();
                        break;
                }
                return null;
            }
            foreach (var cell in Visible().OfType<TableView>().SelectMany(t => t.Root.SelectMany(section => section)).OfType<EntryCell>())
            {
                if (cell.Label == null || !rest.StartsWith(cell.Label + " ", StringComparison.CurrentCultureIgnoreCase) && !string.Equals(rest, cell.Label, StringComparison.CurrentCultureIgnoreCase))
                    continue;
                if (!cell.IsEnabled)
                    return $"\"{cell.Label}\" is disabled";
                // As for fields, the whole text is set at once and Completed is raised without a
                // return key.
                cell.Text = rest.Length > cell.Label.Length ? rest.Substring(cell.Label.Length + 1) : "";
                cell.SendCompleted();
                return null;
            }
            if (prompt != null)
            {
                promptText = rest.StartsWith((prompt.Placeholder ?? "") + " ") ? rest.Substring((prompt.Placeholder ?? "").Length + 1) : rest;
                return null;
            }
            return $"no field on the screen is named like \"{rest}\"";
        }

        private static string Key(VisualElement input)
        {
            switch (input)
            {
                case Entry entry: return entry.AutomationId ?? entry.Placeholder ?? "";
                case Editor editor: return editor.AutomationId ?? editor.Placeholder ?? "";
                case SearchBar search: return search.AutomationId ?? search.Placeholder ?? "SearchBar";
                case Picker picker: return picker.AutomationId ?? picker.Title ?? "";
                default: return input.AutomationId ?? "Date";
            }
        }

        /// <summary>A link handed to the app as Android hands an intent, to the activity that declares its scheme.</summary>
        private string Open(string uri)
        {
            var scheme = uri.Split(':')[0];
            // Android also matches the intent's action and category and lets the user choose when
            // several activities match; here the first type whose filter declares the scheme is
            // started.
            var activity = app.GetTypes().FirstOrDefault(t => t.GetCustomAttributes(typeof(IntentFilterAttribute), false).Cast<IntentFilterAttribute>().Any(f => f.DataScheme == scheme));
            if (activity == null)
                return $"no app opens {scheme} links";
            Android.App.Application.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri)) { Component = activity });
            return null;
        }
    }
}
