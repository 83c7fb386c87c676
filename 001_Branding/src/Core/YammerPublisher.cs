/*
 * Posts a message with a picture to Yammer's REST API, authenticated with the bearer token given
 * at construction. Each call builds its own HTTP client and multipart form, sends them, and
 * disposes both when done.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Yammer.API;

namespace Branding.Core
{
    /// <summary>Posts a message with a picture to a Yammer group, as the signed-in Yammer user.</summary>
    public class YammerPublisher
    {
        private readonly string accessToken;

        public YammerPublisher(string accessToken)
        {
            // A null token fails here, at construction, rather than on the first post.
            this.accessToken = accessToken ?? throw new ArgumentNullException(nameof(accessToken));
        }

        /// <summary>Sends the message to the service's messages.json; a refused post throws.</summary>
        public async Task PostMessage(string body, string groupId, string repliedToId, Stream image)
        {
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                form.Add(new StringContent(body ?? ""), "body");
                form.Add(new StringContent(groupId ?? ""), "group_id");
                // replied_to_id is left out of the form when it is null or empty.
                if (!string.IsNullOrEmpty(repliedToId))
                    form.Add(new StringContent(repliedToId), "replied_to_id");
                // The picture is always named selfie.jpg, whatever the stream holds.
                form.Add(new StreamContent(image), "attachment1", "selfie.jpg");
                // The address is resolved against the service's base URI; ConfigureAwait(false)
                // lets the rest of the method resume off the UI thread.
                var response = await client.PostAsync(new Uri(OAuthClientInfo.ServiceUri, "api/v1/messages.json"), form).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
