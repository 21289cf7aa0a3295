using System.Collections.Generic;

namespace SollaRo.SitecoreItemMerge.Support
{
    /// <summary>
    /// A dictionary that allows no threads to access the dictionary while another thread is adding a
    /// key. Collision will require one thread to wait until the other finishes to add its own key.
    /// For comparison see the ConcurrentDictionary type in .net 4, but this technique will work for all .net versions.
    /// </summary>
    internal class ThreadSafeAddDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private readonly object lockObject = new object();
        public void SafeAddIfNotContains(TKey key, TValue value)
        {
            if (!ContainsKey(key))
            {
                lock (lockObject)
                {
                    if (!ContainsKey(key))
                    {
                        Add(key, value);
                    }
                }
            }
        }

        public new bool ContainsKey(TKey key)
        {
            lock (lockObject)
            {
                return base.ContainsKey(key);
            }
        }

        public new TValue this[TKey key]
        {
            get
            {
                lock (lockObject)
                {
                    return base[key];
                }
            }
        }
    }
}
