/*
 * Async contract that posts an image stream with a comment and location, reporting success,
 * cancellation or failure through callbacks, and that can disconnect.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Branding
{
    public interface IFacebookManager
    {
        Task PostImage(string comment, string location, Stream image, Action onShareSuccessed, Action onShareCancelled, Action onShareFailed);

        Task Disconnect();
    }
}
