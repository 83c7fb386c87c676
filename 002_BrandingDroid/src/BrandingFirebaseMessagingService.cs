/*
 * Turns each incoming Firebase message into a local notification. The text comes from the
 * notification payload when there is one, and otherwise from the data entry "text". The title is
 * the application name from the branding configuration. Tapping the notification opens
 * MainActivity.
 */
using Android.App;
using Android.Util;
using Firebase.Messaging;
using Android.Content;
using Branding.Configuration;
using Xamarin.Forms;

namespace Branding.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class BrandingFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
        {
            string messageBody = "";
            var notification = message.GetNotification();
            // Data-only messages carry no notification object, so their text is taken from the
            // "text" data key.
            if (notification == null)
            {
                messageBody = message.Data["text"];
            }
            else
            {
                messageBody = notification.Body;
            }

            Log.Debug(TAG, "From: " + message.From);            
            Log.Debug(TAG, "Notification Message Body: " + messageBody);
            SendNotification(messageBody);
        }

        void SendNotification(string messageBody)
        {
            var configurationReader = DependencyService.Get<IConfigurationReader>();
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop brings an existing MainActivity to the front and closes the activities
            // above it, instead of stacking a new copy.
            intent.AddFlags(ActivityFlags.ClearTop);
            // OneShot makes the pending intent usable only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new Notification.Builder(this)
                                      .SetSmallIcon(Resource.Drawable.ic_notify_48)
                                      .SetContentTitle(configurationReader.ReadConfiguration().ApplicationName)
                                      .SetContentText(messageBody)
                                      .SetAutoCancel(true)
                                      .SetContentIntent(pendingIntent);

            var notificationManager = NotificationManager.FromContext(this);
            // The fixed id 0 makes each new notification replace the previous one instead of
            // adding another.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
