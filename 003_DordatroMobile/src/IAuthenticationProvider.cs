/*
 * Contract for supplying tokens asynchronously and disconnecting; RefreshToken is a synchronous
 * property.
 */
using System.Threading.Tasks;

namespace Dordatro.Mobile
{
    public interface IAuthenticationProvider
    {
        string RefreshToken { get; }

        Task<string> GetAuthentiticationToken();

        Task Disconnect();
    }
}
