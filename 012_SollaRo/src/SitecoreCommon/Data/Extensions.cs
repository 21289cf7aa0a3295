/*
 * Walks a tree of items depth-first in pre-order, given a root sequence and a function that
 * returns each node's children. Both methods keep an explicit stack of enumerators instead of
 * recursing, so deep trees do not grow the call stack. Both also dispose every enumerator still
 * open when the walk ends early or throws. SelectRecursive lazily yields every node, while
 * FindRecursive stops at the first node the predicate accepts.
 */
namespace SollaRo.SitecoreCommon.Data
{
    using System;
    using System.Collections.Generic;

    public static class Extensions
    {
        public const string ITEM_FILE_EXTENSION = ".item";

        public static IEnumerable<TSource> SelectRecursive<TSource>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TSource>> recursiveSelector)
        {
            // Each stack entry is the enumerator for one level of the tree, and the top entry is
            // the level being walked now.
            var stack = new Stack<IEnumerator<TSource>>();
            stack.Push(source.GetEnumerator());
            try
            {
                while (stack.Count > 0)
                {
                    if (stack.Peek().MoveNext())
                    {
                        TSource item = stack.Peek().Current;
                        yield return item;
                        // The children are pushed after the parent is yielded, which gives
                        // pre-order: roots A(B,C) and D come out as A, B, C, D. recursiveSelector
                        // must return a non-null sequence, even an empty one, because
                        // GetEnumerator is called on its result.
                        stack.Push(recursiveSelector(item).GetEnumerator());
                    }
                    else
                    {
                        // A finished level is disposed and popped, so the walk goes on with the
                        // parent's next sibling.
                        stack.Pop().Dispose();
                    }
                }
            }
            finally
            {
                // This runs when the caller stops iterating early and disposes the iterator, or
                // when an exception escapes. It closes every enumerator still on the stack.
                while (stack.Count > 0)
                {
                    stack.Pop().Dispose();
                }
            }
        }


        public static TSource FindRecursive<TSource>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TSource>> recursiveSelector, Func<TSource, bool> selector)
        {
            var stack = new Stack<IEnumerator<TSource>>();
            stack.Push(source.GetEnumerator());
            try
            {
                while (stack.Count > 0)
                {
                    if (stack.Peek().MoveNext())
                    {
                        TSource item = stack.Peek().Current;
                        // Returning from inside the try block still runs the finally block, which
                        // disposes the remaining enumerators.
                        if (selector(item))
                        {
                            return item;
                        }

                        stack.Push(recursiveSelector(item).GetEnumerator());
                    }
                    else
                    {
                        stack.Pop().Dispose();
                    }
                }
            }
            finally
            {
                while (stack.Count > 0)
                {
                    stack.Pop().Dispose();
                }
            }
            // This is reached only when no node matched. For reference types it returns null, so
            // callers must check the result.
            return default(TSource);
        }
    }
}
