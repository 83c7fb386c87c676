/*
 * Launcher activity shown with the splash theme. After each resume it waits 200 ms on a background
 * task and then starts MainActivity. NoHistory keeps the splash out of the back stack.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using Android.Content;

namespace Branding.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : AppCompatActivity
    {
        protected override void OnResume()
        {
            base.OnResume();

            Task.Run(async () =>
            {
                await Task.Delay(200);

                StartActivity(new Intent(Application.Context, typeof(MainActivity)));
            });
        }

        /// <summary>
        /// The empty override ignores the back button while the splash is showing.
        /// </summary>
        public override void OnBackPressed() { }
    }
}
