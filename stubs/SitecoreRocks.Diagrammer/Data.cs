// Stand-in for the Sitecore Rocks data model: sites, database and item addresses and the data service that runs server requests.
using System;
using System.Threading;

namespace Sitecore.Rocks.Data
{
    using Sitecore.Rocks.Data.DataServices;

    public class Site
    {
        public Site(string name, DataService dataService)
        {
            Name = name;
            DataService = dataService;
        }

        public string Name { get; private set; }
        public DataService DataService { get; private set; }
    }

    public class DatabaseName
    {
        public DatabaseName(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class DatabaseUri
    {
        public DatabaseUri(Site site, DatabaseName databaseName)
        {
            Site = site;
            DatabaseName = databaseName;
        }

        public Site Site { get; private set; }
        public DatabaseName DatabaseName { get; private set; }

        public override string ToString()
        {
            return Site.Name + "/" + DatabaseName.Name;
        }
    }

    public class ItemId
    {
        readonly Guid id;

        public ItemId(Guid id)
        {
            this.id = id;
        }

        public Guid ToGuid()
        {
            return id;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ItemId;
            return !ReferenceEquals(other, null) && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public static bool operator ==(ItemId left, ItemId right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ItemId left, ItemId right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return id.ToString("B").ToUpperInvariant();
        }
    }

    public class ItemUri
    {
        public ItemUri(DatabaseUri databaseUri, ItemId itemId)
        {
            DatabaseUri = databaseUri;
            ItemId = itemId;
        }

        public DatabaseUri DatabaseUri { get; private set; }
        public ItemId ItemId { get; private set; }

        public override string ToString()
        {
            return DatabaseUri + "/" + ItemId;
        }
    }

    public class ItemHeader
    {
        public ItemHeader(ItemUri itemUri, ItemId templateId, string path)
        {
            ItemUri = itemUri;
            TemplateId = templateId;
            Path = path;
        }

        public ItemUri ItemUri { get; private set; }
        public ItemId TemplateId { get; private set; }
        public string Path { get; private set; }
    }
}

namespace Sitecore.Rocks.Data.DataServices
{
    [Flags]
    public enum FeatureCapabilities
    {
        None = 0,
        ExecuteRequests = 1
    }

    public class ExecuteResult
    {
        public ExecuteResult(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }

    public delegate void ExecuteCompleted(string response, ExecuteResult result);

    /// <summary>
    /// The connection to a site's server; a subclass carries a request to the server and returns
    /// what the request class's Execute method gave.
    /// </summary>
    public abstract class DataService
    {
        public abstract FeatureCapabilities FeatureCapabilities { get; }

        protected abstract string Execute(string typeName, object[] parameters);

        /// <summary>
        /// Runs the request off the calling thread and calls back on the caller's synchronization
        /// context; without one, the request and the callback run on the calling thread.
        /// </summary>
        public void ExecuteAsync(string typeName, ExecuteCompleted callback, params object[] parameters)
        {
            var context = SynchronizationContext.Current;
            WaitCallback run = state =>
            {
                string response = null;
                Exception error = null;
                try
                {
                    response = Execute(typeName, parameters);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                var result = new ExecuteResult(error);
                if (context != null)
                {
                    context.Post(s => callback(response, result), null);
                }
                else
                {
                    callback(response, result);
                }
            };

            if (context != null)
            {
                ThreadPool.QueueUserWorkItem(run);
            }
            else
            {
                run(null);
            }
        }

        public static bool HandleExecute(string response, ExecuteResult result)
        {
            return result != null && result.Error == null && response != null;
        }
    }
}
