// Stand-in for Xamarin.Forms' Android platform. Forms.Init sets up the headless platform
// (platform services, device info, system resources, renderers and effects), and
// FormsAppCompatActivity.LoadApplication shows the app: it keeps the page chain, sends
// Appearing/Disappearing, enables the platform on each element and holds the open dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            Android.App.Application.Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, MemoryDeserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Platform.Android.Platform.Reset();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The headless platform: the app on screen, its dialogs and what it asked the phone to do.</summary>
    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();
        private static readonly ConditionalWeakTable<VisualElement, object> seen = new ConditionalWeakTable<VisualElement, object>();
        private static List<Page> chain = new List<Page>();

        public static Application Application { get; private set; }

        /// <summary>Open dialogs, oldest first: AlertArguments, ActionSheetArguments or PromptArguments.</summary>
        public static List<object> Dialogs { get; } = new List<object>();

        /// <summary>Links the app opened, oldest first.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        internal static void Reset()
        {
            Dialogs.Clear();
            OpenedUris.Clear();
            chain = new List<Page>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Platform), Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(typeof(Platform), Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(typeof(Platform), Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Platform), Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Platform), Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(Platform), Page.PromptSignalName, (page, args) => Dialogs.Add(args));
        }

        internal static void Show(Application application)
        {
            Application = application;
            application.DescendantAdded += (sender, e) => OnAdded(e.Element);
            application.ModalPushed += (sender, e) => { AddTree(e.Modal); UpdateChain(); };
            application.ModalPopped += (sender, e) => UpdateChain();
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    AddTree(application.MainPage);
                    UpdateChain();
                }
            };
            AddTree(application.MainPage);
            UpdateChain();
            application.SendStart();
        }

        /// <summary>The renderer the platform made for an element, if its type has one.</summary>
        public static object GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>The pages on screen, outermost first.</summary>
        public static IReadOnlyList<Page> Chain => chain;

        /// <summary>Answers the newest dialog with one of its buttons; a prompt takes the text typed into it.</summary>
        public static bool Answer(string button, string text = null)
        {
            var dialog = Dialogs.LastOrDefault();
            switch (dialog)
            {
                case AlertArguments alert when Same(button, alert.Accept) || Same(button, alert.Cancel):
                    Dialogs.Remove(dialog);
                    alert.SetResult(Same(button, alert.Accept));
                    return true;
                case ActionSheetArguments sheet when sheet.Buttons.Concat(new[] { sheet.Cancel, sheet.Destruction }).Any(b => Same(button, b)):
                    Dialogs.Remove(dialog);
                    sheet.SetResult(button);
                    return true;
                case PromptArguments prompt when Same(button, prompt.Accept) || Same(button, prompt.Cancel):
                    Dialogs.Remove(dialog);
                    prompt.SetResult(Same(button, prompt.Accept) ? text ?? "" : null);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The back key: the app handles it, or the activity closes.</summary>
        public static bool SendBackButtonPressed()
        {
            var modal = Application?.MainPage?.Navigation.ModalStack.LastOrDefault();
            return (modal ?? Application?.MainPage)?.SendBackButtonPressed() == true;
        }

        private static bool Same(string a, string b) => b != null && string.Equals(a, b, StringComparison.CurrentCultureIgnoreCase);

        private static void AddTree(Element root)
        {
            if (root == null)
                return;
            OnAdded(root);
            foreach (var element in Descendants(root))
                OnAdded(element);
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>An element enters the tree: the platform takes it on, makes its renderer and attaches its effects.</summary>
        private static void OnAdded(Element element)
        {
            if (!(element is VisualElement visual) || seen.TryGetValue(visual, out _))
                return;
            seen.Add(visual, null);
            visual.IsPlatformEnabled = true;
            if (visual is Page page)
                page.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "CurrentPage" || e.PropertyName == "Detail" || e.PropertyName == "IsPresented")
                        UpdateChain();
                };
            if (!renderers.TryGetValue(visual, out _))
            {
                var rendererType = Registrar.Registered.GetHandlerTypeForObject(visual);
                if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType);
                    renderers.Add(visual, renderer);
                    renderer.SetElement(visual);
                }
            }
            if (visual is WebView web)
                web.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == WebView.SourceProperty.PropertyName && web.Source is UrlWebViewSource page)
                        Browse(web, page.Url);
                };
            if (visual.Effects.Count > 0)
                ((IElementController)visual).EffectControlProvider = new EffectControlProvider(visual);
        }

        private static readonly HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        /// <summary>A web view loads a page: it tells where it goes, and follows the server's redirects.</summary>
        private static async void Browse(WebView web, string url)
        {
            var controller = (IWebViewController)web;
            for (var hops = 0; url != null && hops < 10; hops++)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                controller.SendNavigating(navigating);
                if (navigating.Cancel || !url.StartsWith("http"))
                    return;
                try
                {
                    using (var response = await browser.GetAsync(url))
                    {
                        var next = response.Headers.Location;
                        controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, response.IsSuccessStatusCode || next != null ? WebNavigationResult.Success : WebNavigationResult.Failure));
                        url = next == null ? null : new Uri(new Uri(url), next).ToString();
                    }
                }
                catch (HttpRequestException)
                {
                    controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Failure));
                    return;
                }
            }
        }

        /// <summary>Recomputes the pages on screen and sends Disappearing, then Appearing, for the difference.</summary>
        private static void UpdateChain()
        {
            var next = new List<Page>();
            var page = Application?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Application?.MainPage;
            while (page != null)
            {
                next.Add(page);
                if (page is MasterDetailPage masterDetail)
                {
                    if (masterDetail.IsPresented)
                        next.Add(masterDetail.Master);
                    page = masterDetail.Detail;
                }
                else
                    page = (page as IPageContainer<Page>)?.CurrentPage;
            }
            var previous = chain;
            chain = next;
            foreach (var gone in previous.Except(next))
                gone.SendDisappearing();
            foreach (var shown in next.Except(previous))
                shown.SendAppearing();
        }

        private class EffectControlProvider : IEffectControlProvider
        {
            private readonly VisualElement element;

            public EffectControlProvider(VisualElement element) => this.element = element;

            public void RegisterEffect(Effect effect)
            {
                if (!(effect is PlatformEffect platformEffect))
                    return;
                var control = (GetRenderer(element) as IVisualElementRenderer)?.NativeView ?? NativeViews.For(element);
                platformEffect.SetContainer(new global::Android.Views.ViewGroup(Forms.Context));
                platformEffect.SetControl(control);
            }
        }
    }

    /// <summary>The native view the platform keeps for a Forms view that has no renderer of the app's.</summary>
    public static class NativeViews
    {
        private static readonly ConditionalWeakTable<VisualElement, global::Android.Views.View> views = new ConditionalWeakTable<VisualElement, global::Android.Views.View>();

        public static global::Android.Views.View For(VisualElement element) => views.GetValue(element, e =>
        {
            if (e is Entry entry)
            {
                var editText = new global::Android.Widget.EditText(Forms.Context) { Text = entry.Text };
                if (entry.IsPassword)
                    editText.TransformationMethod = global::Android.Text.Method.PasswordTransformationMethod.Instance;
                entry.TextChanged += (sender, args) => editText.Text = args.NewTextValue;
                return editText;
            }
            return new global::Android.Views.View(Forms.Context);
        });

        public static global::Android.Views.View Find(VisualElement element) => views.TryGetValue(element, out var view) ? view : null;
    }

    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsMainThread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() =>
            AppDomain.CurrentDomain.GetAssemblies().Concat(new[] { typeof(Xamarin.Forms.Xaml.Extensions).Assembly }).Distinct().ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => null;

        public void OpenUriAction(Uri uri) => Platform.OpenedUris.Add(uri);

        public void QuitApplication()
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    Looper.MainLooper.PostDelayed(Tick, interval);
            }
            Looper.MainLooper.PostDelayed(Tick, interval);
        }
    }

    internal class LooperTicker : Ticker
    {
        private int generation;

        protected override void EnableTimer()
        {
            var current = ++generation;
            void Tick()
            {
                if (current != generation)
                    return;
                SendSignals();
                Looper.MainLooper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
            }
            Looper.MainLooper.PostDelayed(Tick, TimeSpan.FromMilliseconds(16));
        }

        protected override void DisableTimer() => generation++;
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(720, 1280);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 2;
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal class MemoryDeserializer : IDeserializer
    {
        private static IDictionary<string, object> properties = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(properties);

        public Task SerializePropertiesAsync(IDictionary<string, object> values)
        {
            properties = new Dictionary<string, object>(values);
            return Task.CompletedTask;
        }
    }
}
