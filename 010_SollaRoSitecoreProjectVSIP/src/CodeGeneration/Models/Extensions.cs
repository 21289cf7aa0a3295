/*
 * Two sequence helpers: SkipLast streams a sequence but holds back its last n elements, and
 * AsNamespace joins dotted name fragments into one dot-separated name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
  internal static class Extensions
  {
    public static IEnumerable<T> SkipLast<T>( this IEnumerable<T> source, int n )
    {
      var it = source.GetEnumerator();
      bool hasRemainingItems = false;
      // The queue is a sliding buffer of up to n+1 items, and an item is yielded only once n later
      // items follow it. With n = 2 over A, B, C, D, only A and B come out.
      var cache = new Queue<T>( n + 1 );

      do
      {
        if( hasRemainingItems = it.MoveNext() )
        {
          cache.Enqueue( it.Current );
          if( cache.Count > n )
            yield return cache.Dequeue();
        }
      } while( hasRemainingItems );
    }

    public static string AsNamespace( this IEnumerable<string> words )
    {
      var list = new List<String>();

      foreach( string word in words )
      {
        if( word != null )
        {
          // Null words are skipped and empty segments are dropped, so "A.", null and ".B.C" give
          // "A.B.C".
          var items = word.Split( new[] { '.' }, StringSplitOptions.RemoveEmptyEntries );
          list.AddRange( items );
        }
      }

      return string.Join( ".", list.ToArray() );
    }
  }
}
