/*
 * A dictionary with one added method, which inserts a key only if it is absent. It checks again
 * under a lock, so two threads racing on the same key add it once and the first value is kept.
 * ContainsKey and the indexer read under the same lock, so a read never meets an add half done.
 */
using System.Collections.Generic;

namespace SollaRo.Controls.Support
{
    internal class ThreadSafeAddDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
		private readonly object lockObject = new object();

        public void SafeAddIfNotContains(TKey key, TValue value)
        {
            if (!this.ContainsKey(key))
            {
                lock (this.lockObject)
                {
                    if (!this.ContainsKey(key))
                    {
                        this.Add(key, value);
                    }
                }
            }
        }

        public new bool ContainsKey(TKey key)
        {
            lock (this.lockObject)
            {
                return base.ContainsKey(key);
            }
        }

        public new TValue this[TKey key]
        {
            get
            {
                lock (this.lockObject)
                {
                    return base[key];
                }
            }
        }
    }
}
