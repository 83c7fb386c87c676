/*
 * Stores values in an in-memory dictionary under object keys; Put overwrites an existing entry,
 * and Get throws for a missing key, so check Contains first.
 */
using System.Collections.Generic;
namespace Dordatro.Mobile
{
    public class DictionaryCache : ICache
    {
        private readonly Dictionary<object, object> cache = new Dictionary<object, object>();
        public DictionaryCache()
        {
        }
        public bool Contains(object key)
        {
            return cache.ContainsKey(key);
        }
        public T Get<T>(object key)
        {
            return (T)cache[key];
        }
        public void Put<T>(object key, T value)
        {
            cache[key] = value;
        }
    }
}
