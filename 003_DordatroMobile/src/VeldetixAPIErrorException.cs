/*
 * Wraps a VeldetixAPIError in an exception whose message includes the HTTP status code; APIError
 * is set only by the constructor.
 */
using System;
using System.Net;

namespace Dordatro.Mobile
{
    public class VeldetixAPIErrorException : Exception
    {
        public VeldetixAPIErrorException(HttpStatusCode httpStatusCode, VeldetixAPIError apiError)
            :base("The API return an error with status code: " + httpStatusCode)
        {
            APIError = apiError;
        }

        public VeldetixAPIError APIError { get; private set; }
    }
}
