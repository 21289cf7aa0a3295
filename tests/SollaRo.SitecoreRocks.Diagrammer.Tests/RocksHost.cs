using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Sitecore.Rocks.ContentTrees;
using Sitecore.Rocks.ContentTrees.Items;
using Sitecore.Rocks.Data;
using Sitecore.Rocks.Data.DataServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SollaRo.SitecoreRocks.Diagrammer.Tests
{
    /// <summary>
    /// The site's server: answers every request with the given XML, as GetTemplatesXml would, or fails.
    /// </summary>
    internal class XmlDataService : DataService
    {
        readonly string xml;
        readonly FeatureCapabilities capabilities;

        public XmlDataService(string xml, FeatureCapabilities capabilities = FeatureCapabilities.ExecuteRequests)
        {
            this.xml = xml;
            this.capabilities = capabilities;
        }

        public string Request { get; private set; }

        public override FeatureCapabilities FeatureCapabilities
        {
            get { return capabilities; }
        }

        protected override string Execute(string typeName, object[] parameters)
        {
            Request = typeName + "(" + string.Join(",", parameters) + ")";
            if (xml == null) throw new InvalidOperationException("Request failed on the server");
            return xml;
        }
    }

    /// <summary>
    /// The UI thread's queue of callbacks posted from other threads, run by the message loop.
    /// </summary>
    internal class UiThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        public override void Post(SendOrPostCallback d, object state)
        {
            posted.Enqueue(() => d(state));
        }

        internal void RunPosted()
        {
            Action action;
            while (posted.TryDequeue(out action)) action();
        }
    }

    /// <summary>
    /// Plays the Rocks host: a content tree selection, the UI thread with its message loop and the
    /// output pane.
    /// </summary>
    internal static class RocksHost
    {
        internal const string TemplatesXml = @"<templates>
  <template id='{A1000000-0000-0000-0000-000000000001}' name='Page' fullname='User Defined/Page' icon='' baseids='{1930BBEB-7805-471A-A3BE-4858AC7CF696}'>
    <section id='{A1000000-0000-0000-0000-0000000000A1}' name='Content' icon=''>
      <field id='{A1000000-0000-0000-0000-0000000000F1}' name='Title' type='Single-Line Text' shared='0' />
      <field id='{A1000000-0000-0000-0000-0000000000F2}' name='Text' type='Rich Text' shared='0' />
    </section>
  </template>
  <template id='{A1000000-0000-0000-0000-000000000003}' name='Article' fullname='User Defined/Article' icon='' baseids='{A1000000-0000-0000-0000-000000000001}'>
    <section id='{A1000000-0000-0000-0000-0000000000A3}' name='Article' icon=''>
      <field id='{A1000000-0000-0000-0000-0000000000F4}' name='Author' type='Single-Line Text' shared='0' />
    </section>
  </template>
  <template id='{A1000000-0000-0000-0000-000000000005}' name='Folder' fullname='Common/Folder' icon='' baseids='{00000000-0000-0000-0000-000000000000}' />
</templates>";

        internal static readonly ItemId TemplateFolder = new ItemId(new Guid("{0437FEE2-44C9-46A6-ABE9-28858D9FEE8C}"));

        static RocksHost()
        {
            // the licence key lookup reads the registry: keep it in an empty one of its own
            var registry = Path.Combine(Path.GetTempPath(), "rocks-diagrammer-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        internal static DatabaseUri Database(DataService service)
        {
            return new DatabaseUri(new Site("localhost", service), new DatabaseName("master"));
        }

        internal static ContentTreeContext Select(params BaseTreeViewItem[] items)
        {
            return new ContentTreeContext(items);
        }

        internal static ItemTreeViewItem Item(DatabaseUri database, ItemId templateId, string path)
        {
            return new ItemTreeViewItem(new ItemHeader(new ItemUri(database, new ItemId(Guid.NewGuid())), templateId, path));
        }

        /// <summary>
        /// Runs the action on a UI thread, pumps messages until a window titled title opens (or a
        /// second passes when title is null), hands that window on and returns the output written.
        /// </summary>
        internal static string Run(Action run, string title, Action<Form> check)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var ui = new UiThreadContext();
                    SynchronizationContext.SetSynchronizationContext(ui);
                    run();
                    Form window = null;
                    for (int i = 0; i < 200 && window == null; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                        ui.RunPosted();
                        window = Application.OpenForms.Cast<Form>().FirstOrDefault(f => title != null && f.Text == title);
                    }
                    try
                    {
                        check(window);
                    }
                    finally
                    {
                        if (window != null) window.Close();
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            Console.SetOut(output);
            try
            {
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            finally
            {
                Console.SetOut(previous);
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return output.ToString();
        }
    }
}
