/*
 * Shares one photo to Facebook through the Facebook share dialog, and logs the user out of
 * Facebook. PostImage decodes the given stream into a bitmap and wraps it, with a caption and a
 * place id, in photo content. It then shows the dialog on MainActivity's instance and wires the
 * outcome to the three callbacks through MainActivity's callback manager. The returned task is
 * already complete when the method returns, so the share result arrives only through the
 * callbacks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Branding.Droid;
using Xamarin.Facebook;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using ZXing.Mobile;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidFacebookManager))]
namespace Branding.Droid
{
    public class AndroidFacebookManager : IFacebookManager
    {
        public Task Disconnect()
        {
            Xamarin.Facebook.Login.LoginManager.Instance.LogOut();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Each callback may be null; the handlers invoke them null-safely.
        /// </summary>
        public Task PostImage(string comment, string location, Stream image, Action onShareSuccessed, Action onShareCancelled, Action onShareFailed)
        {
            using (var builder = new SharePhotoContent.Builder())
            {
                using (var photoBuilder = new SharePhoto.Builder())
                {
                    image.Flush();
                    // Seekable streams are rewound so decoding starts at the first byte, for
                    // example for a stream that was just written to. Non-seekable streams are
                    // decoded from their current position.
                    if (image.CanSeek)
                    {
                        image.Seek(0, SeekOrigin.Begin);
                    }

                    var bitmap = global::Android.Graphics.BitmapFactory.DecodeStream(image);
                    bitmap.GetBitmapInfo();

                    photoBuilder.SetUserGenerated(true);
                    photoBuilder.SetBitmap(bitmap);
                    photoBuilder.SetCaption(comment);

                    SharePhoto sharePhoto = (SharePhoto)photoBuilder.Build();

                    builder.AddPhoto(sharePhoto);
                    // The location argument is used as the Facebook place id of the shared
                    // content.
                    builder.SetPlaceId(location);

                    using (var photoContents = builder.Build())
                    {
                        using (var dialog = new ShareDialog(MainActivity.MainActivityInstance))
                        {
                            // Success, cancel and error are each mapped to one optional callback.
                            // Any result object or error detail is dropped.
                            dialog.RegisterCallback(MainActivity.CallbackManager, new global::Branding.Droid.Renderers.FacebookCallback<Java.Lang.Object>
                            {
                                HandleSuccess = obj =>
                                {
                                    onShareSuccessed?.Invoke();
                                },
                                HandleCancel = () =>
                                {
                                    onShareCancelled?.Invoke();
                                },
                                HandleError = obj =>
                                {
                                    onShareFailed?.Invoke();
                                }
                            });

                            // When the dialog cannot show this content, nothing is shown and none
                            // of the callbacks fires.
                            if (dialog.CanShow(photoContents))
                            {
                                dialog.Show(photoContents);
                            }
                        }
                    }
                }
            }

            return Task.CompletedTask;
        }
    }
}
