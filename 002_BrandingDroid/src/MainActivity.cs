/*
 * The Android activity keeps itself and a Facebook callback manager in static properties, starts
 * Xamarin.Forms and the shared App, and then forwards any link from the launching intent. Links
 * that arrive later through OnNewIntent are forwarded the same way. Activity results are passed on
 * to the callback manager.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Branding.Droid
{
    /// <summary>The app's activity: it starts Xamarin.Forms and the app, and hands Facebook its screens' results.</summary>
    [Activity(Label = "Branding", Theme = "@style/MyTheme", MainLauncher = false, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "brandingapp")]
    public class MainActivity : FormsAppCompatActivity
    {
        public static Activity MainActivityInstance { get; private set; }

        public static ICallbackManager CallbackManager { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            // Set first so that other code can reach the running activity.
            MainActivityInstance = this;
            // Created before LoadApplication, so it already exists by the time the app can start a
            // Facebook login.
            CallbackManager = CallbackManagerFactory.Create();

            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            LoadApplication(new App());
            // On a cold start the link comes in the launching intent; with SingleTop, a running
            // activity gets it through OnNewIntent instead.
            OpenLink(Intent);
        }

        /// <summary>A link of the app's scheme (config.json's UrlScheme), handed over while the app runs.</summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            OpenLink(intent);
        }

        private static void OpenLink(Intent intent)
        {
            // Intents without data, such as a plain launch, are ignored.
            if (intent?.Data != null)
                Xamarin.Forms.Application.Current.SendOnAppLinkRequestReceived(new System.Uri(intent.Data.ToString()));
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Without this forwarding, Facebook's login screens could not hand their result back.
            CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }
    }
}
