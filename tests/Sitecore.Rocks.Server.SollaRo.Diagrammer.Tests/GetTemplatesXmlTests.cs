using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Sitecore.Rocks.Server.Requests;
using SollaRo.SitecoreCommon.Data;
using Xunit;

namespace Sitecore.Rocks.Server.SollaRo.Diagrammer.Tests
{
    public class GetTemplatesXmlTests : IClassFixture<SiteFixture>
    {
        const string SampleItem = "{76036F5E-CBCE-46D1-AF0A-4143F9B557AA}";
        const string OtherItem = "{5A000012-1012-4000-8000-000000000012}";
        const string StandardTemplate = "{1930BBEB-7805-471A-A3BE-4858AC7CF696}";

        readonly SiteFixture _site;

        public GetTemplatesXmlTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>Reads the XML as the Rocks diagram plug-in does, through its DataSource.</summary>
        static ISitecoreDataSource RocksDataSource(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var type = Type.GetType("SollaRo.SitecoreRocks.Diagrammer.DataSource, SollaRo.SitecoreRocks.Diagrammer", true);
            return (ISitecoreDataSource)Activator.CreateInstance(type, new object[] { "localhost", "master", doc });
        }

        [Fact]
        public void ThePageReturnsTheTemplatesOfTheMasterDatabase()
        {
            var xml = _site.Get("_DEV/GetTemplatesXml.aspx");

            var templates = XDocument.Parse(xml).Root.Elements("template").ToList();
            Assert.Equal(new[] { "Other Item", "Sample Item" }, templates.Select(t => (string)t.Attribute("name")));
            Assert.Equal(xml, File.ReadAllText(Path.Combine(_site.Root, "_DEV", "templates.xml")));
            Assert.True(File.Exists(Path.Combine(_site.Root, "App_Data", "serialization", "master", "templates.xml")));

            var source = RocksDataSource(xml);
            var sample = source.GetItem(new Guid(SampleItem));
            Assert.Equal("Sample/Sample Item", sample.Properties["fullname"]);
            Assert.NotNull(source.GetItem(new Guid(OtherItem)));
        }

        [Fact]
        public void ExecuteWritesSectionsAndFieldsWithTheirFlags()
        {
            var xml = new GetTemplatesXml().Execute("master");

            var sample = XDocument.Parse(xml).Root.Elements("template").Single(t => (string)t.Attribute("id") == SampleItem);
            Assert.Equal(StandardTemplate, (string)sample.Attribute("baseids"));
            var section = sample.Elements("section").Single();
            Assert.Equal("Data", (string)section.Attribute("name"));
            // fields sorted by name; shared, unversioned and blob flags as 1/0
            Assert.Equal(
                new[] { "Attachment Attachment 0 0 1 400", "Keywords Single-Line Text 1 0 0 200", "Note Single-Line Text 0 1 0 300", "Text Rich Text 0 0 0 100", "Title Single-Line Text 0 0 0 0" },
                section.Elements("field").Select(f => string.Join(" ", new[] { "name", "type", "shared", "unversioned", "loadOnDemand", "sortorder" }.Select(a => (string)f.Attribute(a)))));
        }
    }
}
