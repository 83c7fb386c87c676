// Stand-in for Android.App, Android.Content and Android.OS: activities start on the main thread
// as Android starts them, services are plain objects, notifications are kept for the device's
// screen, and the storage folders are the device's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// Imitates the Android and Java classes the app calls: activities are created and resumed on
    /// the main looper, and notifications, broadcasts and log lines are kept in static lists rather
    /// than reaching a system.
    /// </summary>
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }

    public static class Application
    {
        public static Context Context { get; set; } = new Context();
    }

    public class Activity : Context
    {
        /// <summary>The activity in the foreground, if any.</summary>
        public static Activity Current { get; private set; }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// This only sets IsFinishing and clears Current; unlike Android, no lifecycle callbacks
        /// run and no earlier activity comes back to the front.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            if (Current == this)
                Current = null;
        }

        /// <summary>Starts the activity the intent names, on the main thread: a single-top activity already in front gets the intent instead.</summary>
        internal static void Start(Intent intent)
        {
            Looper.MainLooper.Post(() =>
            {
                var type = intent.Component;
                var attribute = type.GetCustomAttribute<ActivityAttribute>();
                if (Current != null && Current.GetType() == type && attribute?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop)
                {
                    Current.Intent = intent;
                    Current.OnNewIntent(intent);
                    return;
                }
                var previous = Current;
                var activity = (Activity)Activator.CreateInstance(type);
                activity.Intent = intent;
                Current = activity;
                if (previous != null && previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    previous.IsFinishing = true;
                // Unlike Android, OnCreate always gets a null bundle, OnStart is never called, and
                // the previous activity is not paused or stopped.
                activity.OnCreate(null);
                activity.OnResume();
            });
        }

        /// <summary>Hands an activity result to the activity in front, as Android does when a started screen closes.</summary>
        public static void DeliverResult(int requestCode, Result resultCode, Intent data) =>
            Current?.OnActivityResult(requestCode, resultCode, data);

        /// <summary>The launcher activity of an app's assembly, started as the home screen starts it.</summary>
        public static void Launch(Assembly app)
        {
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Start(new Intent(Application.Context, launcher));
        }
    }

    public class Service : Context
    {
    }

    public class PendingIntent
    {
        /// <summary>
        /// This ignores every argument and returns an empty object, unlike Android, which returns a
        /// token that later starts the given intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }

    public class Notification
    {
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }

        public class Builder
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            /// <summary>
            /// Ignored here; Android rejects a notification without a valid small icon when it is
            /// posted.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Notification Build() => notification;
        }
    }

    public class NotificationManager
    {
        private static readonly NotificationManager instance = new NotificationManager();

        /// <summary>The notifications posted and not yet shown on the device's screen.</summary>
        public static List<Notification> Posted { get; } = new List<Notification>();

        public static NotificationManager FromContext(Context context) => instance;

        /// <summary>
        /// The id is ignored, so posting twice with one id keeps both entries, whereas Android
        /// replaces the earlier notification.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Posted)
                Posted.Add(notification);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { None = 0, Orientation = 128, ScreenSize = 1024, UiMode = 512, ScreenLayout = 256, SmallestScreenSize = 2048 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x04000000, SingleTop = 0x20000000 }

    public class ContentResolver
    {
    }

    public class Context : Java.Lang.Object
    {
        /// <summary>The broadcasts sent, newest last.</summary>
        public static List<Intent> Broadcasts { get; } = new List<Intent>();

        public string PackageName => "com.branding.droid";

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Res.Resources Resources { get; } = new Res.Resources();

        public void StartActivity(Intent intent) => Android.App.Activity.Start(intent);

        public void SendBroadcast(Intent intent)
        {
            lock (Broadcasts)
                Broadcasts.Add(intent);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        public Intent(Context context, Type type) => Component = type;

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Type Component { get; set; }

        public ActivityFlags Flags { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public void PutString(string key, string value) => strings[key] = value;

        public string GetString(string key) => strings.TryGetValue(key, out var value) ? value : null;
    }

    public static class Build
    {
        public const string Unknown = "unknown";

        public static string Serial { get; set; } = Unknown;
    }

    public static class Environment
    {
        public static string DirectoryDcim => "DCIM";

        /// <summary>A public folder of the device's storage, under its home folder.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "storage", type);
            // This creates the folder, which Android's method does not do; there the caller must
            // create it.
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            /// <summary>
            /// GetString below returns one fixed id for AndroidId and null for every other name,
            /// whereas Android reads the device's real settings.
            /// </summary>
            public const string AndroidId = "android_id";

            /// <summary>The device's settings; its id is fixed for the life of the device.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name) => name == AndroidId ? "device-0001" : null;
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string uri;

        private Uri(string uri) => this.uri = uri;

        public static Uri Parse(string uri) => new Uri(uri);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => uri;
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics
    {
        /// <summary>
        /// Fixed at 2; on Android it depends on the device's screen.
        /// </summary>
        public float Density { get; set; } = 2f;
    }

    /// <summary>The log: kept in memory, where the device can read it.</summary>
    public static class Log
    {
        public static List<string> Lines { get; } = new List<string>();

        public static int Debug(string tag, string message) => Write("D", tag, message);
        public static int Info(string tag, string message) => Write("I", tag, message);
        public static int Warn(string tag, string message) => Write("W", tag, message);
        public static int Error(string tag, string message) => Write("E", tag, message);

        private static int Write(string level, string tag, string message)
        {
            lock (Lines)
                Lines.Add($"{level}/{tag}: {message}");
            // Always 0, whereas Android's Log methods return the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => (T)instance;
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        public virtual void Dispose()
        {
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = Path.GetFullPath(path);

        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        private readonly string name;

        public Locale(string name) => this.name = name;

        /// <summary>The device's language: DEVICE_LOCALE, else French (France).</summary>
        public static Locale Default { get; set; } = new Locale(System.Environment.GetEnvironmentVariable("DEVICE_LOCALE") ?? "fr_FR");

        public override string ToString() => name;
    }

    public class Date : Java.Lang.Object
    {
        public Date(long time) => Time = time;

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long Time { get; }
    }
}

namespace Org.Json
{
    /// <summary>A JSON object, as Android's org.json reads one.</summary>
    public class JSONObject : Java.Lang.Object
    {
        private readonly Newtonsoft.Json.Linq.JObject json;

        public JSONObject(string json) : this(Newtonsoft.Json.Linq.JObject.Parse(json))
        {
        }

        private JSONObject(Newtonsoft.Json.Linq.JObject json) => this.json = json;

        public string GetString(string name) => (string)Value(name);

        public bool GetBoolean(string name) => (bool)Value(name);

        public JSONObject GetJSONObject(string name) => new JSONObject((Newtonsoft.Json.Linq.JObject)Value(name));

        public bool IsNull(string name) => json[name] == null || json[name].Type == Newtonsoft.Json.Linq.JTokenType.Null;

        /// <summary>
        /// This throws Throwable where Android's org.json throws JSONException.
        /// </summary>
        private Newtonsoft.Json.Linq.JToken Value(string name) => json[name] ?? throw new Java.Lang.Throwable("No value for " + name);
    }
}
