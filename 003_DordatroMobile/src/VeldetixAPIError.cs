/*
 * Holds the details of an error reported by the API, including a status, a code, a correlation id
 * and per-field entries in Messages.
 */
using System;
using System.Collections.Generic;

namespace Dordatro.Mobile
{
    public class VeldetixAPIError
    {
        public VeldetixAPIError()
        { }

        public string HttpStatusCode { get; set; }
        public string Message { get; set; }
        public string ErrorCode { get; set; }
        public DateTime Time { get; set; }
        public string CorrelationId { get; set; }
        public IEnumerable<VeldetixAPIErrorMessage> Messages { get; set; }
    }
}
