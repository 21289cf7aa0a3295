/*
 * Serves as the base for Sitecore Rocks content-tree commands that draw template diagrams.
 * Subclasses choose which node enables the command, which database it targets and an optional path
 * filter. Execute sends an asynchronous server request for the database's templates as XML. The
 * callback parses the reply into a DataSource, builds a TemplateDiagram with the licence state and
 * the filter, and opens it in a tool window. Double-clicking a shape opens that template in the
 * template designer.
 */
using System.Linq;

namespace SollaRo.SitecoreRocks.Diagrammer
{
    #region using

    using System;
    using System.Xml;

    using Sitecore.AppHost;
    using Sitecore.Rocks;
    using Sitecore.Rocks.ContentTrees;
    using Sitecore.Rocks.ContentTrees.Items;
    using Sitecore.Rocks.Data;
    using Sitecore.Rocks.Data.DataServices;

    using SollaRo.SitecoreCommon.Data;
    using SollaRo.SitecoreCommon.Data.Fields;
    using SollaRo.SitecoreCommon.Data.Items;
    using SollaRo.SitecoreCommon.Diagrammer;

    using SyreVan.Library.LicenseManager;

    using Sitecore.Rocks.Commands;

    #endregion using

    public abstract class TemplateDiagramCommand : CommandBase
    {

        #region Constants

        private const string COMMAND_NAME = "View Template Diagram";

        /// <summary>
        /// The placeholders are site name, database name and filter path. Site "local", database
        /// "master" and no filter give "Template Diagram local.master".
        /// </summary>
        private const string WINDOW_NAME = "Template Diagram {0}.{1}{2}";
        /// <summary>
        /// This is the assembly-qualified type name of the server request passed to ExecuteAsync.
        /// </summary>
        private const string SERVICE_TYPE = "Sitecore.Rocks.Server.Requests.GetTemplatesXml,Sitecore.Rocks.Server.SollaRo.Diagrammer";

        #endregion



        #region Fields

        /// <summary>
        /// This stays null until IsLicensed is first read. It is static, so the result is shared by
        /// every subclass.
        /// </summary>
        private static bool? _isLicensed;

        #endregion

        /// <summary>
        /// Implementations return true only for the node kind they handle. CanExecute may pass null
        /// when the selection is not a site tree item.
        /// </summary>
        protected abstract bool CanDrawDiagram(BaseSiteTreeViewItem item);

        /// <summary>
        /// This must return a URI for any item that CanDrawDiagram accepts, because Execute reads
        /// its members without a null check.
        /// </summary>
        protected abstract DatabaseUri GetDatabaseUri(BaseTreeViewItem item);

        #region Properties

        private static bool IsLicensed
        {
            get
            {
                if (!_isLicensed.HasValue)
                {
                    try
                    {
                        var manager = new LicenseManager();
                        var info = manager.GetLicenseKeyInfo();
                        using (var lic = new SyreVanLicense(info.Owner, info.Key))
                        {
                            // The key and owner from the registry are checked against the product
                            // name, and the using block disposes the licence object.
                            _isLicensed = Validator.IsValid(lic, manager.GetProductName());
                        }
                    }
                    catch
                    {
                        // Any failure counts as unlicensed, such as a missing registry key. That
                        // result is cached too, so the check is not repeated while the process
                        // runs.
                        _isLicensed = false;
                    }
                }

                return _isLicensed.Value;

            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// These menu settings are shared by every subclass: text, group, sort position and icon.
        /// </summary>
        public TemplateDiagramCommand()
        {
            this.Text = COMMAND_NAME;
            this.Group = "Hedgehog";
            this.SortingValue = 9000;
            this.Icon = new Icon("resources/16x16/design.png");
        }

        #endregion



        #region Methods


        public sealed override bool CanExecute(object parameter)
        {
            // Only a content tree context can enable the command.
            var context = parameter as ContentTreeContext;
            if (context == null)
            {
                return false;
            }

            // Exactly one selected item is required; none or several disable the command.
            if (context.SelectedItems.Count() != 1)
            {
                return false;
            }

            // A selected node that is not a site tree item becomes null here, and CanDrawDiagram
            // must reject null.
            var item = context.SelectedItems.FirstOrDefault() as BaseSiteTreeViewItem;
            if (!CanDrawDiagram(item))
            {
                return false;
            }

            // The connection's data service must also support executing server requests, which is
            // tested by masking its capability flags.
            return ((item.Site.DataService.FeatureCapabilities & FeatureCapabilities.ExecuteRequests) == FeatureCapabilities.ExecuteRequests);
        }

        public sealed override void Execute(object parameter)
        {
            try
            {
                var context = parameter as ContentTreeContext;
                // CanExecute is checked again, so a call made without the menu's enabled check
                // still cannot run for an unsupported selection.
                if (context != null && this.CanExecute(parameter))
                {
                    var item = context.SelectedItems.FirstOrDefault();
                    if (item != null)
                    {
                        DatabaseUri uri = this.GetDatabaseUri(item);

                        Logging.WriteMessageToOutputWindow("Calling '{0}' on '{1}' database from '{2}'"
                            , SERVICE_TYPE
                            , uri.DatabaseName.Name
                            , uri.Site.Name);
                        // The request runs asynchronously with the database name as its argument.
                        // The lambda captures uri and item, so the filter path is computed only
                        // when the response arrives.
                        uri.Site.DataService.ExecuteAsync(SERVICE_TYPE, (response, result) => this.ProcessTemplateXml(response, result, uri, this.GetPathToFilter(item)), uri.DatabaseName.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The default returns no filter, so the whole database is diagrammed.
        /// </summary>
        protected virtual string GetPathToFilter(BaseTreeViewItem item)
        {
            return null;
        }

        /// <summary>
        /// This callback runs when the server replies. It reports progress in the status bar and
        /// either builds and shows the diagram or logs why it could not.
        /// </summary>
        private void ProcessTemplateXml(string response, ExecuteResult result, DatabaseUri databaseUri, string descendantsOrSelf = null)
        {
            Statusbar.SetText("Loading template diagram.");
            // HandleExecute decides whether the response can be used. When it cannot, the result's
            // error is logged if there is one, and a generic message otherwise.
            if (DataService.HandleExecute(response, result))
            {
                Logging.WriteMessageToOutputWindow("Loading template diagram...");

                //source
                ISitecoreDataSource datasource = GetSitecoreDataSource(databaseUri.Site.Name, databaseUri.DatabaseName.Name, response);
                Logging.WriteMessageToOutputWindow("{0} templates found", datasource.Items.Count);

                //draw
                var designer = new TemplateDiagram(IsLicensed, databaseUri);
                designer.ShapeDoubleClicked += this.designer_ShapeDoubleClicked;
                designer.DataSource = datasource;
                if (!string.IsNullOrEmpty(descendantsOrSelf))
                {
                    // The filter is trimmed of a trailing slash before "/" is added.
                    // "/sitecore/templates/Sample" keeps "/sitecore/templates/Sample" and
                    // "/sitecore/templates/Sample/Page" but not "/sitecore/templates/Samples".
                    designer.PreFilter = datasource.Templates.Where(t => t.Path == descendantsOrSelf || t.Path.StartsWith(descendantsOrSelf.TrimEnd('/') + "/"));
                }

                // DataSource and PreFilter are assigned first, so LoadDiagram runs with both set.
                designer.LoadDiagram();

                // With a filter, the title becomes, for example, "Template Diagram
                // local.master/sitecore/templates/Sample".
                Windows.OpenToolWindow(designer, this.GetWindowName(WINDOW_NAME, databaseUri.Site.Name, databaseUri.DatabaseName.Name, descendantsOrSelf ?? ""));
            }
            else if (result.Error != null)
            {
                Logging.WriteExceptionToOutputWindow(result.Error);
            }
            else
            {
                Logging.WriteMessageToOutputWindow("Error processing template xml");
            }
            // The status bar is cleared on every path that returns normally, whether it succeeded
            // or failed.
            Statusbar.SetText(string.Empty);
        }

        private ISitecoreDataSource GetSitecoreDataSource(string rocksName, string rocksDB, string templatesXml)
        {
            XmlDocument doc = new XmlDocument();
            // A malformed reply makes LoadXml throw an XmlException, which leaves this callback
            // before the diagram is built.
            doc.LoadXml(templatesXml);
            return new DataSource(rocksName, rocksDB, doc);
        }

        private void designer_ShapeDoubleClicked(object sender, ShapeEventArgs e)
        {
            // A missing template, or one whose ID is Guid.Empty, counts as nothing to edit.
            if (e.Template != null && e.Template.ID != Guid.Empty)
            {
                // DiagramData has to be a DatabaseUri. Any other value is reported as a missing
                // URI.
                var dataurl = e.DiagramData as Sitecore.Rocks.Data.DatabaseUri;
                if (dataurl != null)
                {
                    // The database URI and the template ID are combined into the item URI that the
                    // template designer opens.
                    var uri = new ItemUri(dataurl, new ItemId(e.Template.ID));
                    if (uri != null)
                    {
                        Sitecore.AppHost.Windows.OpenTemplateDesigner(uri);
                    }
                    else
                    {
                        Logging.WriteMessageToOutputWindow("Item not found. '{0}'", e.Template.ID.ToString());
                    }
                }
                else
                {
                    Logging.WriteMessageToOutputWindow("DatabaseUri not found in diagram");
                }
            }
            else
            {
                Logging.WriteMessageToOutputWindow("No Template to Edit.");
            }
        }

        private string GetWindowName(string format, string connectionName, string dbName, string filter)
        {
            return string.Format(format, connectionName, dbName, filter);
        }

        #endregion
    }
}
