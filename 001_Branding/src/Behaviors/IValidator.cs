/*
 * Contract pairing a read-only validity flag with a writable error message.
 */
namespace Branding.Behaviors
{
    public interface IValidator
    {
        bool IsValid { get; }
        string ErrorMessage { get; set; }
    }
}
