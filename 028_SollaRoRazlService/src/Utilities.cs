/*
 * Static helpers: a Guid parser that catches any exception and reports false, the access-guid gate
 * StreamingHandler calls first, and a DistinctBy extension.
 */
using SollaRo.Razl.Service.Data;
using System;
using System.Collections.Generic;

namespace SollaRo.Razl.Service
{
    public static class Utilities
    {
        public static bool TryParse(string id, out Guid guid)
        {
            try
            {
                guid = new Guid(id);
                return true;
            }
            catch
            {
                guid = Guid.Empty;
                return false;
            }
        }

        public static void CheckAccessGuid(Guid accessGuid)
        {
            // An empty setting disables the service; otherwise the lowercase hyphenated
            // Guid.ToString form must equal the configured text exactly.
            if (string.IsNullOrEmpty(ServiceConfiguration.Configuration.AccessGuid))
                throw new Exception("Service Deactivated");
            if (accessGuid.ToString() != ServiceConfiguration.Configuration.AccessGuid)
                throw new InvalidAccessGuidException();
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();

            // Lazily yields the first element per key in source order; HashSet.Add returns false
            // for keys already seen.
            foreach (TSource element in source)
                if (seenKeys.Add(keySelector(element)))
                    yield return element;
        }
    }
}
