using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Nevron.Diagram;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Sitecore.Rocks.Commands;
using Sitecore.Rocks.Data.DataServices;
using SollaRo.SitecoreCommon.Data.Items;
using SollaRo.SitecoreCommon.Diagrammer;
using Xunit;

namespace SollaRo.SitecoreRocks.Diagrammer.Tests
{
    public class TemplateDiagramCommandTests
    {
        static NDrawingView ViewOf(Form window)
        {
            Assert.NotNull(window);
            var diagram = window.Controls.OfType<TemplateDiagram>().Single();
            return diagram.Controls.OfType<NDrawingView>().Single();
        }

        static string[] ShapeNames(NDrawingView view)
        {
            return view.Document.ActiveLayer.Children(NFilters.Shape2D).Cast<NShape>().Select(s => s.Name).OrderBy(n => n).ToArray();
        }

        static string[] StatusTexts(Form window)
        {
            var diagram = window.Controls.OfType<TemplateDiagram>().Single();
            return diagram.Controls.OfType<StatusBar>().Single().Panels.Cast<StatusBarPanel>().Select(p => p.Text).ToArray();
        }

        [Fact]
        public void DatabaseCommandOpensTheDiagramOfTheDatabaseTemplates()
        {
            var service = new XmlDataService(RocksHost.TemplatesXml);
            var context = RocksHost.Select(new Sitecore.Rocks.ContentTrees.Items.DatabaseTreeViewItem(RocksHost.Database(service)));
            var command = new DatabaseTemplateDiagramCommand();

            var output = RocksHost.Run(() =>
            {
                Assert.True(command.CanExecute(context));
                command.Execute(context);
            }, "Template Diagram localhost.master", window =>
            {
                var view = ViewOf(window);
                Assert.Equal(new[] { "Article", "Folder", "Page" }, ShapeNames(view));
                var connector = view.Document.ActiveLayer.Children(NFilters.TypeNShape).OfType<NRoutableConnector>().Single();
                Assert.Equal("Article>Page", connector.FromShape.Name + ">" + connector.ToShape.Name);
                // without a licence key in the registry the plug-in runs as its free version
                Assert.Equal(new[] { "Sitecore Rocks: localhost - master", "All Templates", "Licensed: No" }, StatusTexts(window));

                // double-clicking a template opens it in the host's template designer
                var page = view.Document.ActiveLayer.Children(NFilters.Shape2D).Cast<NShape>().Single(s => s.Name == "Page");
                var point = new System.Drawing.Point((int)page.Bounds.X + 5 + view.AutoScrollPosition.X, (int)page.Bounds.Y + 5 + view.AutoScrollPosition.Y);
                typeof(Control).GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0) });
            });

            Assert.Equal("Sitecore.Rocks.Server.Requests.GetTemplatesXml,Sitecore.Rocks.Server.SollaRo.Diagrammer(master)", service.Request);
            Assert.Contains("3 templates found", output);
            Assert.Contains("Template designer: localhost/master/{A1000000-0000-0000-0000-000000000001}", output);
        }

        [Fact]
        public void FilteredCommandShowsOnlyTheTemplatesBelowTheSelectedFolder()
        {
            var database = RocksHost.Database(new XmlDataService(RocksHost.TemplatesXml));
            var context = RocksHost.Select(RocksHost.Item(database, RocksHost.TemplateFolder, "/sitecore/templates/User Defined"));
            var command = new FilteredTemplateDiagramCommand();

            RocksHost.Run(() =>
            {
                Assert.True(command.CanExecute(context));
                command.Execute(context);
            }, "Template Diagram localhost.master/sitecore/templates/User Defined", window =>
            {
                Assert.Equal(new[] { "Article", "Page" }, ShapeNames(ViewOf(window)));
                Assert.Equal("Filtered", StatusTexts(window)[1]);
            });
        }

        [Fact]
        public void FilteredCommandLeavesOutASiblingFolderWhoseNameStartsTheSame()
        {
            var xml = RocksHost.TemplatesXml.Replace("</templates>",
                "<template id='{A1000000-0000-0000-0000-000000000007}' name='Legacy' fullname='User Defined Old/Legacy' icon='' baseids='{00000000-0000-0000-0000-000000000000}' /></templates>");
            var database = RocksHost.Database(new XmlDataService(xml));
            var context = RocksHost.Select(RocksHost.Item(database, RocksHost.TemplateFolder, "/sitecore/templates/User Defined"));
            var command = new FilteredTemplateDiagramCommand();

            RocksHost.Run(() => command.Execute(context), "Template Diagram localhost.master/sitecore/templates/User Defined", window =>
            {
                Assert.Equal(new[] { "Article", "Page" }, ShapeNames(ViewOf(window)));
            });
        }

        [Theory]
        [InlineData("database item", true)]
        [InlineData("no execute requests", false)]
        [InlineData("two items", false)]
        [InlineData("templates folder to database command", false)]
        [InlineData("templates folder", true)]
        [InlineData("other item", false)]
        public void CommandsAreOfferedOnlyForTheirItemsOnSitesThatRunRequests(string selection, bool expected)
        {
            var service = new XmlDataService(RocksHost.TemplatesXml);
            var database = RocksHost.Database(service);
            var databaseItem = new Sitecore.Rocks.ContentTrees.Items.DatabaseTreeViewItem(database);
            CommandBase command = new DatabaseTemplateDiagramCommand();
            Sitecore.Rocks.ContentTrees.ContentTreeContext context;
            switch (selection)
            {
                case "no execute requests":
                    context = RocksHost.Select(new Sitecore.Rocks.ContentTrees.Items.DatabaseTreeViewItem(RocksHost.Database(new XmlDataService(RocksHost.TemplatesXml, FeatureCapabilities.None))));
                    break;
                case "two items":
                    context = RocksHost.Select(databaseItem, databaseItem);
                    break;
                case "templates folder to database command":
                    context = RocksHost.Select(RocksHost.Item(database, RocksHost.TemplateFolder, "/sitecore/templates"));
                    break;
                case "templates folder":
                    command = new FilteredTemplateDiagramCommand();
                    context = RocksHost.Select(RocksHost.Item(database, RocksHost.TemplateFolder, "/sitecore/templates"));
                    break;
                case "other item":
                    command = new FilteredTemplateDiagramCommand();
                    context = RocksHost.Select(RocksHost.Item(database, new Sitecore.Rocks.Data.ItemId(Guid.NewGuid()), "/sitecore/content"));
                    break;
                default:
                    context = RocksHost.Select(databaseItem);
                    break;
            }

            Assert.Equal(expected, command.CanExecute(context));
        }

        [Fact]
        public void FailedServerRequestIsWrittenToTheOutputAndOpensNoWindow()
        {
            var context = RocksHost.Select(new Sitecore.Rocks.ContentTrees.Items.DatabaseTreeViewItem(RocksHost.Database(new XmlDataService(null))));
            var command = new DatabaseTemplateDiagramCommand();

            var output = RocksHost.Run(() => command.Execute(context), null, window => Assert.Null(window));

            Assert.True(output.Contains("Exception Request failed on the server (InvalidOperationException)"), output);
            Assert.DoesNotContain("Loading template diagram...", output);
        }

        [Fact]
        public void DataSourceReadsTemplatesSectionsFieldsAndBaseIdsFromTheServerXml()
        {
            var doc = new XmlDocument();
            doc.LoadXml(RocksHost.TemplatesXml);

            var source = new DataSource("localhost", "master", doc);

            Assert.Equal("Sitecore Rocks: localhost - master", source.Description);
            var article = source.Templates.Single(t => t.Name == "Article");
            Assert.Equal("/sitecore/templates/User Defined/Article", article.Path);
            Assert.Equal(new[] { new Guid("{A1000000-0000-0000-0000-000000000001}") }, article.BaseTemplateIds);
            Assert.Equal(new[] { "Author" }, article.Sections.SelectMany(s => s.OwnFields).Select(f => f.Name));
            Assert.Equal("Single-Line Text", article.Sections[0].OwnFields[0].Properties["type"]);
            Assert.Same(article, source.GetItem(article.ID));
        }
    }
}
