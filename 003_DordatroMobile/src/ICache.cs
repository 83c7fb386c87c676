/*
 * Generic key-value cache contract with object keys and typed reads and writes.
 */
namespace Dordatro.Mobile
{
    public interface ICache
    {
        T Get<T>(object key);

        void Put<T>(object key, T value);

        bool Contains(object key);
    }
}
