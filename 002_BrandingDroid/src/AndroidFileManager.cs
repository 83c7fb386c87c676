/*
 * Reads and writes text files in the app's personal folder. It also saves image bytes into the
 * public DCIM directory and then broadcasts a media-scan request, so gallery apps index the new
 * file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Branding.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(AndroidFileManager))]
namespace Branding.Droid
{
    public class AndroidFileManager : IFileManager
    {
        /// <summary>
        /// The name is resolved under the personal folder. A missing file yields an empty string
        /// instead of an exception.
        /// </summary>
        public Task<string> ReadAllText(string file)
        {
            var documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string localFilename = Path.Combine(documentsPath, file);
            if (File.Exists(localFilename))
            {
                return Task.FromResult<string>(File.ReadAllText(localFilename));
            }

            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Write errors are logged and fault the returned task, so the caller knows the picture was
        /// not saved.
        /// </summary>
        public Task SavePictureInLibrary(string file, byte[] imageData)
        {
            string localFilename = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath, file);

            try
            {
                File.WriteAllBytes(localFilename, imageData);

                // Asks the media scanner to index the new file, so it shows up in the device
                // gallery.
                Android.Content.Intent mediaScanIntent = new Android.Content.Intent(Intent.ActionMediaScannerScanFile);
                mediaScanIntent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(localFilename)));
                Forms.Context.SendBroadcast(mediaScanIntent);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return Task.FromException(ex);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates the file or overwrites it in the personal folder. I/O errors are thrown from the
        /// call itself rather than through the returned task.
        /// </summary>
        public Task WriteString(string file, string content)
        {
            var documentsPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string localFilename = Path.Combine(documentsPath, file);

            File.WriteAllText(localFilename, content);

            return Task.CompletedTask;
        }
    }
}
