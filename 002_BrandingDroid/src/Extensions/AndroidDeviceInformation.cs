/*
 * Provides device and app identifiers for the shared code. It covers the package name, the
 * Firebase token, a hardware-based device id, and an application id. The application id is built
 * freshly on every call from a new GUID followed by the device id.
 */
using System;
using System.Text;
using Android.Content;
using Android.Provider;
using Android.Util;
using Branding.Droid.Extensions;
using Branding.Extensions;
using Firebase.Iid;
using Xamarin.Forms;
using AndroidApp = Android.App.Application;

[assembly: Dependency(typeof(AndroidDeviceInformation))]
namespace Branding.Droid.Extensions
{
    public class AndroidDeviceInformation : IDeviceInformation
    {
        public string GetApplicationId()
        {
            // A new GUID is made per call, so two calls never return the same id. The result is 36
            // GUID characters followed by the device id.
            return string.Concat(Guid.NewGuid().ToString(), GetDeviceId());
        }

        public string GetApplicationIdentifier()
        {
            return global::Android.App.Application.Context.PackageName;
        }

        public string GetDeviceToken()
        {
            return FirebaseInstanceId.Instance.Token;
        }

        public string GetDeviceId()
        {
            // Uses the hardware serial and falls back to the secure Android id when the serial is
            // reported as unknown. If that lookup throws, the warning is logged and the "unknown"
            // value is returned.
            var id = global::Android.OS.Build.Serial;
            if (id == global::Android.OS.Build.Unknown)
            {
                try
                {
                    id = Settings.Secure.GetString(AndroidApp.Context.ContentResolver, Settings.Secure.AndroidId);
                }
                catch (Exception e)
                {
                    Log.Warn("DeviceInfo", "Unable to get id: " + e);
                }
            }

            return id;
        }
    }
}
