/*
 * Common sign-up data: subclasses set the provider name, and the generic form adds an ExternalId
 * typed per provider, string for Facebook and Microsoft.
 */
using System.Collections.Generic;

namespace Dordatro.Mobile.CustomerMaster
{
    public abstract class SignUpInformationBase
    {
        private Dictionary<string, object> _additionalData;

        protected SignUpInformationBase()
        {
            _additionalData = new Dictionary<string, object>();
        }

        public AuthenticationProviderName AuthenticationProviderName { get; protected set; }

        /// <summary>
        /// Returns the one dictionary made in the constructor; there is no setter, so callers add
        /// entries to it.
        /// </summary>
        public IDictionary<string, object> AdditionalData
        {
            get
            {
                return _additionalData;
            }
        }
    }

    public abstract class SignUpInformationBase<T> : SignUpInformationBase
    {
        public T ExternalId { get; set; }
    }
}
