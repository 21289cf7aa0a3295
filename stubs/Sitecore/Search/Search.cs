// Stands in for the Sitecore API: Sitecore.Search queries and results, Sitecore.Pipelines (CorePipeline, the "search" pipeline).
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.Globalization;
using Sitecore.Search;

namespace Sitecore.Search
{
    public enum SearchType
    {
        AndQuery,
        OrQuery
    }

    public abstract class QueryBase
    {
    }

    public class FullTextQuery : QueryBase
    {
        public FullTextQuery(string query)
        {
            Query = query;
        }

        public string Query { get; private set; }
    }

    public class SearchResult
    {
        private readonly Item _item;

        public SearchResult(Item item)
        {
            _item = item;
            Subresults = new SearchResultCollection();
        }

        public string Name
        {
            get { return _item.Name; }
        }

        public SearchResultCollection Subresults { get; private set; }

        public T GetObject<T>() where T : class
        {
            return _item as T;
        }
    }

    public class SearchResultCollection : List<SearchResult>
    {
    }
}

namespace Sitecore.Pipelines
{
    public class PipelineArgs
    {
        public bool Aborted { get; private set; }

        public void AbortPipeline()
        {
            Aborted = true;
        }
    }

    public static class CorePipeline
    {
        private static readonly Dictionary<string, Action<PipelineArgs>> Pipelines = new Dictionary<string, Action<PipelineArgs>>(StringComparer.OrdinalIgnoreCase)
        {
            { "search", args => Search.SearchProcessor.Process((Search.SearchArgs)args) }
        };

        public static void Run(string pipelineName, PipelineArgs args)
        {
            Action<PipelineArgs> pipeline;
            if (!Pipelines.TryGetValue(pipelineName, out pipeline))
            {
                throw new InvalidOperationException("Could not find pipeline: " + pipelineName);
            }
            pipeline(args);
        }
    }
}

namespace Sitecore.Pipelines.Search
{
    public class SearchArgs : PipelineArgs
    {
        public SearchArgs(QueryBase query)
        {
            Query = query;
            Limit = 100;
            Result = new SearchResultCollection();
        }

        public QueryBase Query { get; private set; }

        public SearchType Type { get; set; }

        public int Limit { get; set; }

        public Item Root { get; set; }

        public Database Database { get; set; }

        public Language ContentLanguage { get; set; }

        public SearchResultCollection Result { get; private set; }
    }

    /// <summary>
    /// Walks the items below the root and keeps those whose name or field values in the content language hold
    /// every word of the query (any word for an or-query), up to the limit.
    /// </summary>
    internal static class SearchProcessor
    {
        public static void Process(SearchArgs args)
        {
            FullTextQuery query = args.Query as FullTextQuery;
            if (query == null || string.IsNullOrWhiteSpace(query.Query))
            {
                return;
            }
            string[] words = query.Query.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            Database database = args.Database ?? Context.ContentDatabase;
            Item root = args.Root ?? database.GetRootItem();
            Language language = args.ContentLanguage ?? Context.Language;
            Queue<Item> pending = new Queue<Item>();
            pending.Enqueue(database.GetItem(root.ID, language));
            while (pending.Count > 0 && args.Result.Count < args.Limit)
            {
                Item item = pending.Dequeue();
                string text = item.Name + " " + string.Join(" ", item.Fields.Select(f => f.Value));
                Func<string, bool> found = w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0;
                if (args.Type == SearchType.AndQuery ? words.All(found) : words.Any(found))
                {
                    args.Result.Add(new SearchResult(item));
                }
                foreach (Item child in item.Children)
                {
                    pending.Enqueue(child);
                }
            }
        }
    }
}
