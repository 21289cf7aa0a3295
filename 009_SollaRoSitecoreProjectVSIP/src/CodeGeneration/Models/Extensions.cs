/*
 * LINQ-style helpers: one drops a sequence's trailing elements, the other joins dotted name parts
 * into a single namespace string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
    static class Extensions
    {
        /// <summary>
        /// Buffers up to n items and yields the oldest once the buffer exceeds n, so the final n
        /// never come out; [a,b,c,d] with n=2 yields a,b, and n=0 yields everything.
        /// </summary>
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source, int n)
        {
            var it = source.GetEnumerator();
            bool hasRemainingItems = false;
            var cache = new Queue<T>(n + 1);

            do
            {
                if (hasRemainingItems = it.MoveNext())
                {
                    cache.Enqueue(it.Current);
                    if (cache.Count > n)
                        yield return cache.Dequeue();
                }
            } while (hasRemainingItems);
        }

        /// <summary>
        /// Skips null words, splits the rest on dots and drops empty parts, so {"A.B", null, ".C."}
        /// gives "A.B.C".
        /// </summary>
        public static string AsNamespace(this IEnumerable<string> words)
        {
            var stringsToJoin = new List<string>();
            foreach (var word in words)
            {
                if (word == null)
                    continue;

                var splittedStrings = word.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                stringsToJoin.AddRange(splittedStrings);
            }

            return string.Join(".", stringsToJoin.ToArray());
        }
    }
}
