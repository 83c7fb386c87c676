/*
 * Handles Firebase instance-ID token refresh events. On each refresh it reads the current token
 * from FirebaseInstanceId, logs that a token arrived without logging its value, and passes the
 * token to SendRegistrationToServer.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Firebase.Iid;

namespace Branding.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class BrandingFirebaseInstanceIdService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token received");
            SendRegistrationToServer(refreshedToken);
        }
        void SendRegistrationToServer(string token)
        {
        }
    }
}
