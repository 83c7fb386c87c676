// Stand-in for Firebase Cloud Messaging: the device's token is a setting, and a message is handed
// to the app's messaging service as Firebase hands it, on a worker thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The device's token: DEVICE_FIREBASE_TOKEN, else a fixed one.</summary>
        public string Token { get; set; } = Environment.GetEnvironmentVariable("DEVICE_FIREBASE_TOKEN") ?? "fcm-token-device-0001";
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notification;

        public RemoteMessage(string from, string notificationBody, IDictionary<string, string> data)
        {
            From = from;
            notification = notificationBody == null ? null : new Notification(notificationBody);
            Data = data ?? new Dictionary<string, string>();
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification
        {
            public Notification(string body) => Body = body;

            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>Hands a notification message to the app's messaging services, as Firebase does when one arrives.</summary>
        public static Task Deliver(Assembly app, RemoteMessage message)
        {
            var services = app.GetTypes().Where(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttribute<Android.App.ServiceAttribute>() != null);
            return Task.Run(() =>
            {
                foreach (var service in services)
                    ((FirebaseMessagingService)Activator.CreateInstance(service)).OnMessageReceived(message);
            });
        }
    }
}
