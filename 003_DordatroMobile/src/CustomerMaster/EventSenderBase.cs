/*
 * Base for event senders: it keeps the authentication provider for subclasses and serializes any
 * object to JSON with Json.NET before passing it to the inherited Post with "event".
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Dordatro.Mobile.CustomerMaster
{
    public class EventSenderBase : HttpServiceBase
    {
        protected readonly IAuthenticationProvider _authenticationProvider;

        protected EventSenderBase(
           string customerMasterUrl,
           IAuthenticationProvider authenticationProvider) : base(customerMasterUrl, authenticationProvider)
        {
            if (string.IsNullOrEmpty(customerMasterUrl))
            {
                throw new ArgumentNullException(nameof(customerMasterUrl));
            }

            if (authenticationProvider == null)
            {
                throw new ArgumentNullException(nameof(authenticationProvider));
            }

            _authenticationProvider = authenticationProvider;
        }

        protected async Task SendEvent(object evt)
        {
            string serializedEvent = JsonConvert.SerializeObject((dynamic)evt);
            // The response is read as object and dropped; awaiting still surfaces any exception
            // from Post, and ConfigureAwait(false) avoids resuming on the caller's context.
            await base.Post<object>("event", serializedEvent).ConfigureAwait(false);
        }
    }
}
