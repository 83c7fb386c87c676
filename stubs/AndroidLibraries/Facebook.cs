// Stand-in for Xamarin.Facebook, the sign-in service: the login button signs in the one test
// account of the setting FACEBOOK_ACCOUNT, and the share dialog reports success. Answers come back
// through the activity's result, as Facebook's own screens return them.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Newtonsoft.Json.Linq;
using Org.Json;

namespace Xamarin.Facebook
{
    public class FacebookException : Java.Lang.Throwable
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        private class CallbackManager : ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) => Login.LoginManager.Dispatch(this, requestCode, resultCode);
        }
    }

    public class AccessToken : Java.Lang.Object
    {
        public AccessToken(string token, Java.Util.Date expires)
        {
            Token = token;
            Expires = expires;
        }

        public static AccessToken CurrentAccessToken { get; set; }

        public string Token { get; }

        public Java.Util.Date Expires { get; }
    }

    public class GraphResponse : Java.Lang.Object
    {
    }

    public class GraphRequest : Java.Lang.Object
    {
        private readonly AccessToken accessToken;
        private readonly IGraphJSONObjectCallback callback;

        private GraphRequest(AccessToken accessToken, IGraphJSONObjectCallback callback)
        {
            this.accessToken = accessToken;
            this.callback = callback;
        }

        public Bundle Parameters { get; set; }

        public static GraphRequest NewMeRequest(AccessToken accessToken, IGraphJSONObjectCallback callback) => new GraphRequest(accessToken, callback);

        /// <summary>Answers the "me" request with the signed-in test account's profile, on the main thread.</summary>
        public void ExecuteAsync()
        {
            // The SDK's ExecuteAsync sends the request to the Graph API and returns a
            // GraphRequestAsyncTask; this one returns nothing, ignores the token and Parameters,
            // and answers from Account.
            var account = Login.LoginManager.Account;
            var profile = new JObject
            {
                ["first_name"] = account["first_name"],
                ["last_name"] = account["last_name"],
                ["email"] = account["email"],
                ["token_for_business"] = account["token_for_business"],
                ["picture"] = new JObject { ["data"] = new JObject { ["is_silhouette"] = account["avatar"] == null, ["url"] = account["avatar"] ?? "" } },
            };
            Looper.MainLooper.Post(() => callback.OnCompleted(new JSONObject(profile.ToString()), new GraphResponse()));
        }

        public interface IGraphJSONObjectCallback
        {
            void OnCompleted(JSONObject jsonObject, GraphResponse graphResponse);
        }
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
    }

    public class LoginManager
    {
        internal const int LoginRequestCode = 64206;
        internal const int ShareRequestCode = 64207;

        private static readonly List<(ICallbackManager Manager, int RequestCode, IFacebookCallback Callback, Func<Java.Lang.Object> Result)> callbacks =
            new List<(ICallbackManager, int, IFacebookCallback, Func<Java.Lang.Object>)>();

        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>The test account: FACEBOOK_ACCOUNT (JSON with token, first_name, last_name, email, token_for_business), else the seed's Facebook member.</summary>
        public static JObject Account { get; set; } = JObject.Parse(System.Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT")
            ?? "{\"token\":\"facebook-token-alex\",\"first_name\":\"Alex\",\"last_name\":\"Petit\",\"email\":\"alex.petit@example.com\",\"token_for_business\":\"tfb-alex\"}");

        /// <summary>
        /// Only the current token is cleared here; the SDK's LogOut also clears the current
        /// profile.
        /// </summary>
        public void LogOut() => AccessToken.CurrentAccessToken = null;

        internal static void Register(ICallbackManager manager, int requestCode, IFacebookCallback callback, Func<Java.Lang.Object> result) =>
            callbacks.Add((manager, requestCode, callback, result));

        internal static bool Dispatch(ICallbackManager manager, int requestCode, int resultCode)
        {
            var handled = false;
            foreach (var entry in callbacks.ToArray())
            {
                if (entry.Manager != manager || entry.RequestCode != requestCode)
                    continue;
                handled = true;
                if (resultCode == (int)Result.Ok)
                    entry.Callback.OnSuccess(entry.Result());
                else
                    entry.Callback.OnCancel();
            }
            return handled;
        }
    }
}

namespace Xamarin.Facebook.Login.Widget
{
    public class LoginButton : Android.Widget.Button
    {
        public LoginButton(Context context) : base(context)
        {
            // The caption is fixed here; the SDK's button follows the device language and shows a
            // log-out caption once signed in.
            Text = "Continuer avec Facebook";
        }

        public string[] ReadPermissions { get; private set; }

        public void SetReadPermissions(params string[] permissions) => ReadPermissions = permissions;

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) =>
            LoginManager.Register(callbackManager, LoginManager.LoginRequestCode, callback, () => new LoginResult());

        /// <summary>A tap: the sign-in screen signs the test account in, or is cancelled, and returns to the activity.</summary>
        public void PerformClick(bool cancel = false)
        {
            // Android's PerformClick takes no argument and runs the click listener; this overload
            // runs none, signs in Account with a 60-day token unless cancelled, and posts the
            // screen's result.
            if (!cancel)
                AccessToken.CurrentAccessToken = new AccessToken((string)LoginManager.Account["token"], new Java.Util.Date(DateTimeOffset.UtcNow.AddDays(60).ToUnixTimeMilliseconds()));
            Looper.MainLooper.Post(() => Activity.DeliverResult(LoginManager.LoginRequestCode, cancel ? Result.Canceled : Result.Ok, new Intent("com.facebook.LOGIN")));
        }
    }
}

namespace Xamarin.Facebook.Share.Model
{
    public class SharePhoto : Java.Lang.Object
    {
        public bool UserGenerated { get; private set; }
        public Android.Graphics.Bitmap Bitmap { get; private set; }
        public string Caption { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly SharePhoto photo = new SharePhoto();

            public Builder SetUserGenerated(bool userGenerated) { photo.UserGenerated = userGenerated; return this; }
            public Builder SetBitmap(Android.Graphics.Bitmap bitmap) { photo.Bitmap = bitmap; return this; }
            public Builder SetCaption(string caption) { photo.Caption = caption; return this; }
            public SharePhoto Build() => photo;
        }
    }

    public class SharePhotoContent : Java.Lang.Object
    {
        public List<SharePhoto> Photos { get; } = new List<SharePhoto>();
        public string PlaceId { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly SharePhotoContent content = new SharePhotoContent();

            public Builder AddPhoto(SharePhoto photo) { content.Photos.Add(photo); return this; }
            public Builder SetPlaceId(string placeId) { content.PlaceId = placeId; return this; }
            public SharePhotoContent Build() => content;
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Login;
    using Xamarin.Facebook.Share.Model;

    public class ShareDialog : Java.Lang.Object
    {
        /// <summary>What was shared, newest last.</summary>
        public static List<SharePhotoContent> Shared { get; } = new List<SharePhotoContent>();

        public ShareDialog(Activity activity)
        {
        }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) =>
            LoginManager.Register(callbackManager, LoginManager.ShareRequestCode, callback, () => new Java.Lang.Object());

        /// <summary>
        /// Only photo content can show here; the SDK also shows other content, such as links.
        /// </summary>
        public bool CanShow(Java.Lang.Object content) => content is SharePhotoContent;

        /// <summary>Shares the content: the dialog closes with success.</summary>
        public void Show(Java.Lang.Object content)
        {
            // The SDK opens a share screen the user may cancel; here the content is recorded in
            // Shared and success is always reported.
            lock (Shared)
                Shared.Add((SharePhotoContent)content);
            Looper.MainLooper.Post(() => Activity.DeliverResult(LoginManager.ShareRequestCode, Result.Ok, new Intent("com.facebook.SHARE")));
        }
    }
}
