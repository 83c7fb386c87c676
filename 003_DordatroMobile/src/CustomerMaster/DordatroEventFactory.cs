/*
 * Builds a DordatroEvent after rejecting a null or empty brand or person identifier, taking source
 * and type from enum names and stamping the current UTC time.
 */
using System;

namespace Dordatro.Mobile.CustomerMaster
{
    public static class DordatroEventFactory
    {
        public static DordatroEvent CreateEventFromType(DordatroEventSource eventSource, DordatroEventTypes eventType, string brand, string personIdentifier)
        {
            if (string.IsNullOrEmpty(brand))
            {
                throw new ArgumentNullException(nameof(brand));
            }

            if (string.IsNullOrEmpty(personIdentifier))
            {
                throw new ArgumentNullException(nameof(personIdentifier));
            }

            // EventData and CorrelationId stay null; enums become member names, e.g.
            // DordatroEventTypes.StoreCheckin gives "StoreCheckin", and invariant culture keeps
            // the slash and colon separators whatever the device locale.
            return new DordatroEvent
            {
                EventType = eventType.ToString(),
                EventSource = eventSource.ToString(),
                Brand = brand,
                EventDate = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                PersonIdentifier = personIdentifier
            };
        }
    }
}
