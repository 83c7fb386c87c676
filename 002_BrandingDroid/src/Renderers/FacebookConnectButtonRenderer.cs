/*
 * Shows the shared FacebookConnectButton as a native Facebook LoginButton on Android that asks for
 * the public_profile and email permissions. A successful login starts an asynchronous Graph "me"
 * request, and its GraphRequestCallback builds a FacebookProfile and passes a
 * FacebookConnectionResult to the element's Command. A cancelled login executes the same command
 * with null. FacebookCallback turns the Java login callback interface into settable delegates.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Branding.Controls;
using Branding.Droid.Renderers;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Forms.Platform.Android;
using Java.Lang;
using Org.Json;
using System.Windows.Input;

[assembly: Xamarin.Forms.ExportRenderer(typeof(FacebookConnectButton), typeof(FacebookConnectButtonRenderer))]
namespace Branding.Droid.Renderers
{
    public class FacebookConnectButtonRenderer : ViewRenderer<FacebookConnectButton, LoginButton>
    {
        public FacebookConnectButtonRenderer()
        {

        }

        public FacebookConnectButtonRenderer(Context context) : base(context)
        {

        }
        /// <summary>
        /// A new LoginButton is built on every element change, and the lambdas read the command
        /// from e.NewElement only when login finishes.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<FacebookConnectButton> e)
        {
            base.OnElementChanged(e);
            
            LoginButton loginButton = new LoginButton(Context);

            
            var callback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = loginResult =>
                {
                    LoadFacebookProfile(e.NewElement.Command);
                },
                HandleCancel = () =>
                {
                    // Cancellation reaches the command as a null parameter, so the command has to
                    // treat null as "no login".
                    e.NewElement.Command.Execute(null);
                },
                HandleError = shareError =>
                {
                    // Login errors are rethrown from inside the Java callback instead of being
                    // handed to the command.
                    throw shareError;
                }
            };

            loginButton.SetReadPermissions("public_profile", "email");
            // The button reports its outcome through the shared MainActivity.CallbackManager that
            // it is registered with here.
            loginButton.RegisterCallback(MainActivity.CallbackManager, callback);
            SetNativeControl(loginButton);

            
        }
        /// <summary>
        /// Reads the access token left by the login that just finished; the command runs later, in
        /// OnCompleted, once the request returns.
        /// </summary>
        void LoadFacebookProfile(ICommand loginCommand)
        {
            AccessToken accessToken = AccessToken.CurrentAccessToken;
            GraphRequestCallback testAnswersGraphRequestCallback = new GraphRequestCallback(loginCommand);
            GraphRequest request = GraphRequest.NewMeRequest(accessToken, testAnswersGraphRequestCallback);
            Bundle parameters = new Bundle();
            // The picture field asks for a 400x400 image, which comes back nested under
            // picture.data.
            parameters.PutString("fields", "first_name,last_name,email,token_for_business,picture.width(400).height(400)");
            request.Parameters = parameters;
            request.ExecuteAsync();

        }
        class GraphRequestCallback : Java.Lang.Object, GraphRequest.IGraphJSONObjectCallback
        {
            /// <summary>
            /// Built this way, LoginCommand stays null.
            /// </summary>
            public GraphRequestCallback()
            {
                
            }
            public ICommand LoginCommand { get; private set; }
            public GraphRequestCallback(ICommand loginCommand)
            {
                this.LoginCommand = loginCommand;
            }
            public void OnCompleted(JSONObject jsonObject, GraphResponse graphResponse)
            {
                
                var profile = new FacebookProfile();
                profile.Firstname = jsonObject.GetString("first_name");
                profile.Lastname = jsonObject.GetString("last_name");
                
                // Email can be absent, so it is read only when present, whereas the other fields
                // use GetString, which throws a JSONException if they are missing.
                if(!jsonObject.IsNull("email"))
                {
                    profile.Email = jsonObject.GetString("email");
                }
                profile.TokenForBusiness = jsonObject.GetString("token_for_business");
                var avatarData = jsonObject.GetJSONObject("picture").GetJSONObject("data");

                // A default silhouette picture leaves AvatarUrl unset.
                if (!avatarData.GetBoolean("is_silhouette"))
                {
                    profile.AvatarUrl = avatarData.GetString("url");
                }
                

                // Expires.Time is milliseconds since the Unix epoch, so 86,400,000 gives 2 January
                // 1970 00:00 UTC.
                var expireAt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                expireAt = expireAt.AddMilliseconds(AccessToken.CurrentAccessToken.Expires.Time);

                this.LoginCommand.Execute(new FacebookConnectionResult
                { 
                    AccessToken = AccessToken.CurrentAccessToken.Token, 
                    ExpireAt = expireAt, 
                    Profile = profile 
                });

            }

        }

    }
    /// <summary>
    /// If a handler is left unset, that outcome is ignored.
    /// </summary>
    internal class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback where TResult : Java.Lang.Object
    {
        public Action HandleCancel { get; set; }
        public Action<FacebookException> HandleError { get; set; }
        public Action<TResult> HandleSuccess { get; set; }

        public void OnCancel()
        {
            var handler = HandleCancel;
            if (handler != null)
            {
                handler();
            }
        }

        public void OnError(FacebookException error)
        {
            var handler = HandleError;
            if (handler != null) handler(error);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            var handler = HandleSuccess;
            if (handler != null)
            { 
                // JavaCast converts the untyped Java result into TResult, such as LoginResult,
                // before the handler is called.
                handler(result.JavaCast<TResult>());
            }
        }
    }
}
