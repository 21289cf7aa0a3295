using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using SollaRo.SitecoreProject.Tasks.SitecoreConnector;
using Xunit;

namespace ConnectorService.Tests
{
    /// <summary>
    /// The connector web service, called over SOAP through the build tasks' client.
    /// </summary>
    public class ConnectorServiceTests : IClassFixture<ConnectorSiteFixture>
    {
        private const string Master = "master";
        private static readonly XNamespace Ns = "http://melmeto.com/";
        private static readonly Guid Home = new Guid("110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9");
        private static readonly Guid News = new Guid("5A000016-1016-4000-8000-000000000016");
        private static readonly Guid About = new Guid("5A000015-1015-4000-8000-000000000015");
        private static readonly Guid Archive = new Guid("5A000017-1017-4000-8000-000000000017");

        private readonly ConnectorSiteFixture _site;
        private readonly TdsServiceSoapClient _client;
        private readonly string _guid;

        public ConnectorServiceTests(ConnectorSiteFixture site)
        {
            _site = site;
            _client = site.CreateClient();
            _guid = site.AccessGuid;
        }

        [Fact]
        public void VersionAccessGuidAndClearCache()
        {
            VersionInfo version = _client.Version();
            Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { version.MajorVersion, version.MinorVersion, version.FileBuild, version.FileRevision });
            Assert.True(_client.CheckAccessGuid(_guid));
            Assert.False(_client.CheckAccessGuid(Guid.NewGuid().ToString()));
            Assert.True(_client.DatabaseCheck("", Master, _guid));
            Assert.False(_client.DatabaseCheck("", "nosuchdb", _guid));
            _client.ClearCache(_guid);

            // Every call but Version and CheckAccessGuid refuses a wrong guid.
            Assert.Throws<FaultException>(() => _client.GetChildren(Master, Guid.NewGuid().ToString(), "/sitecore/content"));
            Assert.Contains("Invalid Access Guid", Assert.Throws<FaultException>(() => _client.ClearCache("not a guid")).Message);
        }

        [Fact]
        public void ConnectorLockRefusesAnUnsignedCode()
        {
            _client.ResetKey();

            // Posted as the clients' envelope: Mono's WCF client cannot read a fault detail that is not an ExceptionDetail.
            XDocument fault = Post("Unlock", new XElement(Ns + "Unlock", new XElement(Ns + "key", "some-instance|c2lnbmF0dXJl")));
            XElement code = fault.Descendants("detail").Single().Element("Code");
            Assert.True(Guid.TryParse(code.Value, out Guid _));

            // Nothing registered: the build tasks' empty key still passes.
            Assert.True(_client.ItemExists(Master, _guid, Home.ToString()));
        }

        private XDocument Post(string operation, XElement body)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_site.SiteUrl + "/_DEV/TdsService.asmx");
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + Ns.NamespaceName + operation + "\"");
            using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
            {
                writer.Write(new XElement(soap + "Envelope", new XElement(soap + "Body", body)).ToString());
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    return XDocument.Load(response.GetResponseStream());
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return XDocument.Load(ex.Response.GetResponseStream());
            }
        }

        [Fact]
        public void ReadsItems()
        {
            string text = Encoding.UTF8.GetString(_client.GetItem("", Master, _guid, Home.ToString("B")));
            Assert.Contains("path: /sitecore/content/Home", text);
            // The package's windows tell a missing item by the fault's text.
            Assert.Contains("' not found.", Assert.Throws<FaultException>(() => _client.GetItem("", Master, _guid, Guid.NewGuid().ToString("B"))).Message);

            Assert.Equal("/sitecore/content/Home", _client.GetItemPath(Master, _guid, Home));
            ChildItem[] children = _client.GetChildren(Master, _guid, "/sitecore/content");
            ChildItem home = children.Single(c => c.ID == Home);
            Assert.Equal(new object[] { "Home", "Sample Item", true }, new object[] { home.Name, home.TemplateName, home.HasChildren });
            Assert.Throws<FaultException>(() => _client.GetChildren(Master, _guid, "/sitecore/content/Nothing"));

            Assert.True(_client.HasChildren(Master, _guid, "/sitecore/content/Home"));
            Assert.True(_client.ItemExists(Master, _guid, "/sitecore/content/Home"));
            Assert.False(_client.ItemExists(Master, _guid, "/sitecore/content/Nothing"));
            Assert.Equal("/temp/IconCache/Applications/16x16/document.png", _client.GetItemIcon(Master, _guid, Home.ToString()));

            Guid missing = Guid.NewGuid();
            ItemCrc[] crcs = _client.GetItemCrcList("", _guid, Master, new ArrayOfGuid { Home, missing });
            Assert.Equal(Home, Assert.Single(crcs).ItemId);
            Assert.NotEqual(0u, crcs[0].RevisionCrc);

            SitecoreFieldList data = _client.GetFieldList("", _guid, Master).Single(s => s.SectionName == "Data");
            Assert.Contains(data.FieldsInSection, f => f.FieldName == "Title" && f.TypeName == "Single-Line Text");
        }

        [Fact]
        public void LoadsItemAndField()
        {
            Guid id = Guid.NewGuid();
            string news = Encoding.UTF8.GetString(_client.GetItem("", Master, _guid, News.ToString("B")));
            string events = news.Replace(News.ToString("B").ToUpper(), id.ToString("B").ToUpper()).Replace("Home/News", "Home/Events").Replace("name: News", "name: Events");
            Assert.True(_client.LoadItem("", Master, _guid, "/sitecore/content/Home/Events", Encoding.UTF8.GetBytes(events)));
            Assert.Equal("/sitecore/content/Home/Events", _client.GetItemPath(Master, _guid, id));

            Assert.True(_client.LoadItemField("", Master, _guid, id.ToString(), "en", 1, "Title", "Upcoming events"));
            Assert.Contains("Upcoming events", Encoding.UTF8.GetString(_client.GetItem("", Master, _guid, id.ToString())));
            Assert.False(_client.LoadItemField("", Master, _guid, id.ToString(), "en", null, "No such field", "x"));
        }

        [Fact]
        public void DeletesAndRecyclesItems()
        {
            Assert.True(_client.DeleteItem("", Master, _guid, About.ToString(), DeleteActions.Delete));
            Assert.False(_client.ItemExists(Master, _guid, About.ToString()));
            Assert.True(_client.DeleteItem("", Master, _guid, "/sitecore/content/Archive", DeleteActions.SitecoreRecycle));
            Assert.False(_client.ItemExists(Master, _guid, Archive.ToString()));
            Assert.False(_client.DeleteItem("", Master, _guid, "/sitecore/content/Nothing", DeleteActions.Delete));

            // A template that items are based on is not deleted.
            Assert.Throws<FaultException>(() => _client.DeleteItem("", Master, _guid, "/sitecore/templates/Sample/Sample Item", DeleteActions.Delete));
            Assert.True(_client.ItemExists(Master, _guid, "/sitecore/templates/Sample/Sample Item"));
        }

        [Fact]
        public void LoadsListsGetsAndDeletesRoles()
        {
            _client.LoadRole("", _guid, @"sitecore\Author", Encoding.UTF8.GetBytes("----role----\r\nname: sitecore\\Author\r\n\r\n"));
            Assert.Contains(@"sitecore\Author", _client.GetKnownRoles("", _guid));
            Assert.Contains(@"name: sitecore\Author", Encoding.UTF8.GetString(_client.GetRole("", _guid, @"sitecore\Author")));

            _client.DeleteRole("", _guid, @"sitecore\Author");
            Assert.DoesNotContain(@"sitecore\Author", _client.GetKnownRoles("", _guid));
        }

        [Fact]
        public void ReportsHistoryAndMissingItems()
        {
            DateTime start = DateTime.Now.AddSeconds(-1);
            Assert.True(_client.LoadItemField("", Master, _guid, News.ToString(), "en", 1, "Keywords", "history"));

            HistoryItem saved = _client.GetLatestHistory("", _guid, Master, start).Last(h => h.ID == News);
            Assert.Equal(HistoryAction.Saved, saved.Action);
            Assert.Equal("/sitecore/content/Home/News", saved.ItemPath);
            // GetHistory pages back: the entries up to the time given, newest first.
            Assert.Equal(News, _client.GetHistory("", _guid, Master, "/sitecore/content", DateTime.Now.AddSeconds(1), 100).First().ID);
            Assert.DoesNotContain(_client.GetHistory("", _guid, Master, "/sitecore/content", start, 100), h => h.ID == News);
            Assert.DoesNotContain(_client.GetHistory("", _guid, Master, "/sitecore/templates", DateTime.Now.AddSeconds(1), 100), h => h.ID == News);

            Guid missing = Guid.NewGuid();
            Assert.Equal(new[] { missing }, _client.CheckForMissingItems("", _guid, Master, new ArrayOfGuid { Home, missing }).ToArray());
        }

        [Fact]
        public void ChecksInstallsAndReportsPackage()
        {
            Guid id = Guid.NewGuid();
            string news = Encoding.UTF8.GetString(_client.GetItem("", Master, _guid, News.ToString("B")));
            string packaged = news.Replace(News.ToString("B").ToUpper(), id.ToString("B").ToUpper()).Replace("Home/News", "Home/Packaged").Replace("name: News", "name: Packaged");
            byte[] package;
            using (MemoryStream buffer = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(buffer, ZipArchiveMode.Create, true))
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry("items/master/sitecore/content/Home/Packaged.item").Open()))
                    {
                        writer.Write(packaged);
                    }
                }
                package = buffer.ToArray();
            }

            Assert.False(_client.CheckIfInstalled("", _guid, new PackageInfo { PackageName = "Packaged" }));
            _client.StartPackageInstall("", _guid, "Packaged", package);
            PackageInstallStatus status = _client.GetPackageInstallStatus("", _guid);
            for (int i = 0; i < 100 && !status.Complete; i++)
            {
                Thread.Sleep(100);
                status = _client.GetPackageInstallStatus("", _guid);
            }
            Assert.Equal("Installation Complete", status.Status);
            Assert.True(_client.ItemExists(Master, _guid, id.ToString()));
        }

        [Fact]
        public void ExecutesPostDeployActions()
        {
            string xml = string.Format(
                "<SitecoreRecursiveItemPublish RecursiveDeployAction=\"Delete\">" +
                "<PublishItem ItemId=\"{0}\" DataBase=\"master\" Parent=\"{1}\" Path=\"/sitecore/content/Home/News\" DeleteOnTarget=\"false\" />" +
                "<PublishItemField ItemId=\"{0}\" FieldName=\"Note\" FieldLanguage=\"en\" Path=\"/sitecore/content/Home/News\">Always deployed</PublishItemField>" +
                "<RoleSerialized Role=\"sitecore\\Deployer\"><![CDATA[{2}]]></RoleSerialized>" +
                "<PostDeployAction ScriptPath=\"No.Such.Action, No.Such.Assembly\" IgnoreErrors=\"true\" />" +
                "</SitecoreRecursiveItemPublish>",
                News, Home, Convert.ToBase64String(Encoding.UTF8.GetBytes("----role----\r\nname: sitecore\\Deployer\r\n\r\n")));
            _client.ExecutePostDeployActions("", _guid, xml);

            Assert.Contains("Always deployed", Encoding.UTF8.GetString(_client.GetItem("", Master, _guid, News.ToString())));
            Assert.Contains(@"sitecore\Deployer", _client.GetKnownRoles("", _guid));

            // An action that fails stops the run unless its errors are ignored.
            Assert.Throws<FaultException>(() => _client.ExecutePostDeployActions("", _guid, xml.Replace("IgnoreErrors=\"true\"", "IgnoreErrors=\"false\"")));
        }

        [Fact]
        public void SetsItemTemplate()
        {
            Guid id = Guid.NewGuid();
            string news = Encoding.UTF8.GetString(_client.GetItem("", Master, _guid, News.ToString("B")));
            Assert.True(_client.LoadItem("", Master, _guid, "/sitecore/content/Home/Retemplated", Encoding.UTF8.GetBytes(news.Replace(News.ToString("B").ToUpper(), id.ToString("B").ToUpper()).Replace("Home/News", "Home/Retemplated").Replace("name: News", "name: Retemplated"))));

            _client.SetItemTemplate("", _guid, Master, id.ToString(), "/sitecore/templates/Sample/Other Item");
            Assert.Equal("Other Item", _client.GetChildren(Master, _guid, "/sitecore/content/Home").Single(c => c.ID == id).TemplateName);
            Assert.Throws<FaultException>(() => _client.SetItemTemplate("", _guid, Master, id.ToString(), "/sitecore/templates/Nothing"));
        }
    }
}
