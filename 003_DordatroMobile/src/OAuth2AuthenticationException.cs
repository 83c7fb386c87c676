/*
 * Exception for failed OAuth2 token requests, carrying the server's error code and description.
 */
using System;
namespace Dordatro.Mobile
{
    public class OAuth2AuthenticationException : Exception
    {
        public OAuth2AuthenticationException()
        {
        }
        public OAuth2AuthenticationException(string message) : base(message)
        {
        }
        public string Error { get; set; }
        public string Error_Description { get; set; }
    }
}
