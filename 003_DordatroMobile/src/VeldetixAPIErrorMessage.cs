/*
 * Describes one entry of VeldetixAPIError.Messages: a field name, its error code, message, details
 * and parameter strings.
 */
using System.Collections.Generic;

namespace Dordatro.Mobile
{
    public class VeldetixAPIErrorMessage
    {
        public VeldetixAPIErrorMessage()
        { }

        public string Field { get; set; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
        public IEnumerable<string> Parameters { get; set; }
    }
}
