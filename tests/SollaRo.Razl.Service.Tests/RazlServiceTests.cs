using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml.Linq;
using SollaRo.Razl.Service.Models;
using Xunit;

namespace SollaRo.Razl.Service.Tests
{
    public class RazlServiceTests : IClassFixture<RazlServerFixture>
    {
        private static readonly Guid Content = new Guid("0DE95AE4-41AB-4D01-9EB0-67441B7C2450");
        private static readonly Guid Home = new Guid("110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9");
        private static readonly Guid About = new Guid("5A000015-1015-4000-8000-000000000015");
        private static readonly Guid Archive = new Guid("5A000017-1017-4000-8000-000000000017");
        private static readonly Guid SampleItem = new Guid("76036F5E-CBCE-46D1-AF0A-4143F9B557AA");
        private static readonly Guid OtherItem = new Guid("5A000012-1012-4000-8000-000000000012");
        private static readonly Guid Title = new Guid("5A00000C-100C-4000-8000-00000000000C");
        private static readonly Guid Keywords = new Guid("5A00000E-100E-4000-8000-00000000000E");
        private static readonly Guid Note = new Guid("5A00000F-100F-4000-8000-00000000000F");
        private static readonly Guid Attachment = new Guid("5A000010-1010-4000-8000-000000000010");
        private static readonly Guid Revision = new Guid("8CDC337E-A112-42FB-BBB4-4143751E123F");

        private readonly RazlServerFixture _server;
        private readonly RazlClient _client;
        private readonly Guid _key;

        public RazlServiceTests(RazlServerFixture server)
        {
            _server = server;
            _client = server.CreateClient();
            _key = server.AccessGuid;
        }

        [Fact]
        public void VersionAndServerInformation()
        {
            Assert.True(_client.Version(_key).AccessGuidOk);
            Assert.Equal(1, _client.Version(_key).MajorVersion);

            ServerInformation info = _client.GetServerInformation(_key);
            Assert.StartsWith("8.2", info.Version);
            // Sites on the core database are left out.
            Assert.Equal(new[] { "website" }, info.Sites.Select(s => s.Name));
        }

        [Fact]
        public void DatabasesWithoutConnectionStringAreLeftOut()
        {
            DatabaseInfo[] databases = _client.GetSitecoreDatabases(_key);
            Assert.Equal(new[] { "master", "web" }, databases.Select(d => d.Name).OrderBy(n => n));
            Assert.Equal("/temp/IconCache/Images/database_master.png", databases.Single(d => d.Name == "master").Icon);
        }

        [Fact]
        public void ChildItemsAndItemProperties()
        {
            ItemProperties root = _client.GetSitecoreItems(_key, "master", Guid.Empty).Single();
            Assert.Equal("/sitecore", root.Path);
            Assert.Equal(new[] { "Home", "Archive" }, _client.GetSitecoreItems(_key, "master", Content).Select(i => i.Name));

            ItemProperties home = _client.GetItemProperties(_key, "master", Home);
            Assert.Equal(2, home.Version);
            Assert.Equal("/sitecore/templates/Sample/Sample Item", home.TemplatePath);
            // The newest update over all languages: the German version.
            Assert.Equal(new DateTime(2024, 3, 3, 10, 0, 0), home.LastUpdateDate.ToUniversalTime());

            Assert.Equal(new[] { About }, _client.GetMultipleItemProperties(_key, "master", new[] { About, Guid.NewGuid() }).Select(i => i.Id));
        }

        [Fact]
        public void GetItemDetailsGroupsVersionsByNumberAndLanguage()
        {
            ItemDetails details = _client.GetItemDetails(_key, "master", Home);

            Assert.Equal("home welcome", Text(details.SharedFields.Single(f => f.Id == Keywords)));
            Assert.Equal(new[] { 1, 2 }, details.VersionedFields.Select(v => v.Number));
            Assert.Equal(new[] { "de", "en" }, details.VersionedFields[0].Languages.Select(l => l.Name));
            Assert.Equal(new[] { "en" }, details.VersionedFields[1].Languages.Select(l => l.Name));
            Assert.Equal("Home v2", Text(details.VersionedFields[1].Languages[0].Fields.Single(f => f.Id == Title)));
            Assert.Equal("Notiz", Text(details.Unversioned.Single(l => l.Name == "de").Fields.Single(f => f.Id == Note)));
        }

        [Fact]
        public void SetItemDetailsCreatesTheItemWithTheVersionsSent()
        {
            Guid id = Guid.NewGuid();
            ItemDetails payload = Details("Copied", Archive, SampleItem,
                Version(1, "en", Field(Title, "T1"), Field(Revision, "123456789")),
                Version(3, "de", Field(Title, "D3")));
            payload.SharedFields = new[] { Field(Keywords, "k") };
            payload.Unversioned = new[] { new FieldLanguageInfo { Name = "en", Fields = new[] { Field(Note, "N") } } };
            _client.SetItemDetails(_key, "master", id, payload);

            ItemDetails stored = _client.GetItemDetails(_key, "master", id);
            Assert.Equal("/sitecore/content/Archive/Copied", stored.Properties.Path);
            Assert.Equal(new[] { 1, 3 }, stored.VersionedFields.Select(v => v.Number));
            // A new language written at version 3 keeps no version 1.
            Assert.Equal(new[] { "en" }, stored.VersionedFields[0].Languages.Select(l => l.Name));
            Assert.Equal("D3", Text(stored.VersionedFields[1].Languages.Single().Fields.Single(f => f.Id == Title)));
            Assert.Equal("N", Text(stored.Unversioned.Single(l => l.Name == "en").Fields.Single(f => f.Id == Note)));
            // The checksum covers the revisions only: the CRC-32 of "123456789".
            Assert.Equal(0xCBF43926u, stored.Properties.ItemCrc);
        }

        [Fact]
        public void SetAndGetMultipleItemDetails()
        {
            Guid id = Guid.NewGuid();
            ItemDetailsEx payload = new ItemDetailsEx { ItemId = id };
            ItemDetails details = Details("Multi", Archive, SampleItem, Version(1, "en", Field(Title, "M")));
            payload.Properties = details.Properties;
            payload.SharedFields = details.SharedFields;
            payload.VersionedFields = details.VersionedFields;
            payload.Unversioned = details.Unversioned;
            _client.SetMultipleItemDetails(_key, "master", new[] { payload });

            ItemDetailsEx[] stored = _client.GetMultipleItemDetails(_key, "master", new[] { id, Guid.NewGuid() });
            Assert.Equal("M", Text(stored[0].VersionedFields.Single().Languages.Single().Fields.Single(f => f.Id == Title)));
            Assert.Null(stored[1].Properties);
        }

        [Fact]
        public void GetMultipleItemDetailsGoesOnPastAnItemWithoutTemplate()
        {
            Guid template = CreateItem("Gone Template");
            Guid orphan = Guid.NewGuid();
            _client.SetItemDetails(_key, "master", orphan, Details("Orphan", Archive, template));
            _client.RemoveItem(_key, "master", template, false);

            ItemDetailsEx[] stored = _client.GetMultipleItemDetails(_key, "master", new[] { orphan, About });
            Assert.Empty(stored[0].SharedFields);
            Assert.NotEmpty(stored[1].VersionedFields);
        }

        [Fact]
        public void GetFieldsCarryTheFieldIds()
        {
            Guid id = CreateItem("Named Fields");
            FieldData title = _client.GetFields(_key, "master", id, "en", 1).Single(f => f.FieldID == Title);
            Assert.Equal("Named Fields", Encoding.UTF8.GetString(title.ValueBytes));
        }

        [Fact]
        public void SetAndGetFields()
        {
            Guid id = CreateItem("Fields");
            _client.SetField(_key, "master", id, Title, "en", 1, new FieldData { ValueBytes = Encoding.UTF8.GetBytes("Über") });
            Assert.Equal("Über", Encoding.UTF8.GetString(_client.GetField(_key, "master", id, Title, "en", 1).ValueBytes));

            // A shared field holding only the standard value has no bytes of its own.
            FieldData keywords = _client.GetField(_key, "master", id, Keywords, null, null);
            Assert.True(keywords.IsShared);
            Assert.Null(keywords.ValueBytes);

            _client.SetFields(_key, "master", id, "de", 2, new[] { new FieldData { FieldID = Title, ValueBytes = Encoding.UTF8.GetBytes("Neu") } });
            FieldData[] fields = _client.GetFields(_key, "master", id, "de", 2);
            Assert.Contains(fields, f => f.ValueBytes != null && Encoding.UTF8.GetString(f.ValueBytes) == "Neu");
            Assert.Equal(new[] { "en" }, _client.GetItemDetails(_key, "master", id).VersionedFields.Single(v => v.Number == 1).Languages.Select(l => l.Name));

            SoapException fault = Assert.Throws<SoapException>(() => _client.GetField(_key, "master", id, Title, "xx-nowhere", null));
            Assert.Contains("Could not get language xx-nowhere", fault.Message);
        }

        [Fact]
        public void ItemPathIdsRunFromTheRootToTheParent()
        {
            Assert.Equal(new[] { new Guid("11111111-1111-1111-1111-111111111111"), Content, Home }, _client.GetItemPathIds(_key, "master", About));
        }

        [Fact]
        public void ReferencedAndReferringItems()
        {
            Guid[] referenced = _client.GetReferencedItems(_key, "master", Home).Select(i => i.Id).ToArray();
            Assert.Contains(About, referenced);
            Assert.Contains(SampleItem, referenced);
            Assert.Equal(new[] { Home }, _client.GetReferredItems(_key, "master", About).Select(i => i.Id));
        }

        [Fact]
        public void MoveRemoveAndChangeTemplate()
        {
            Guid moved = CreateItem("Moved");
            _client.MoveItem(_key, "master", moved, Home);
            Assert.Equal("/sitecore/content/Home/Moved", _client.GetItemProperties(_key, "master", moved).Path);

            _client.ChangeTemplate(_key, "master", moved, OtherItem);
            Assert.Equal("Other Item", _client.GetItemProperties(_key, "master", moved).TemplateName);

            XDocument history = XDocument.Parse(_client.GetHistory(_key, "master", 3600, DateTime.Now.AddMinutes(1), DateTime.Now.AddHours(-1)));
            Assert.Contains(history.Root.Elements("item"), e => new Guid((string)e.Attribute("id")) == moved && (string)e.Attribute("path") == "/sitecore/content/Home/Moved");

            foreach (bool recycle in new[] { true, false })
            {
                Guid removed = CreateItem("Removed" + recycle);
                _client.RemoveItem(_key, "master", removed, recycle);
                Assert.Null(_client.GetItemProperties(_key, "master", removed));
            }
        }

        [Fact]
        public void StreamingHandlerStoresAndSendsABlob()
        {
            Guid id = CreateItem("Blob");
            byte[] content = Encoding.ASCII.GetBytes("blob content 123");
            string query = string.Format("RazlStreaming.ashx?accessGuid={0}&database=master&itemId={1}&fieldId={2}&versionNumber=-1&language=en", _key, id, Attachment);

            using (WebClient web = new WebClient())
            {
                web.UploadData(_server.BaseUrl + query + "&upload=1", content);
                Assert.Equal(content, web.DownloadData(_server.BaseUrl + query));
            }
            // Item details carry the blob's MD5, not its content.
            FieldInfo field = _client.GetItemDetails(_key, "master", id).VersionedFields.Single().Languages.Single().Fields.Single(f => f.Id == Attachment);
            Assert.True(field.Blob);
            Assert.Equal(MD5.Create().ComputeHash(content), field.ValueBytes);
        }

        [Fact]
        public void StreamingHandlerAnswersNotFoundForAMissingItem()
        {
            string query = string.Format("RazlStreaming.ashx?accessGuid={0}&database=master&itemId={1}&fieldId={2}&versionNumber=-1&language=en", _key, Guid.NewGuid(), Attachment);
            using (WebClient web = new WebClient())
            {
                WebException error = Assert.Throws<WebException>(() => web.DownloadData(_server.BaseUrl + query));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            }
        }

        [Fact]
        public void WrongAccessGuidGivesTheFault()
        {
            SoapException fault = Assert.Throws<SoapException>(() => _client.GetSitecoreDatabases(Guid.NewGuid()));
            Assert.Equal("RazlException", fault.Code.Name);
            Assert.Contains("InvalidAccessGuidException", fault.Message);
        }

        private Guid CreateItem(string name)
        {
            Guid id = Guid.NewGuid();
            _client.SetItemDetails(_key, "master", id, Details(name, Archive, SampleItem, Version(1, "en", Field(Title, name))));
            return id;
        }

        private static ItemDetails Details(string name, Guid parent, Guid template, params FieldInfoVersioned[] versions)
        {
            return new ItemDetails
            {
                Properties = new ItemProperties { Name = name, ParentId = parent, TemplateId = template, Path = "/" + name },
                SharedFields = new FieldInfo[0],
                VersionedFields = versions,
                Unversioned = new FieldLanguageInfo[0]
            };
        }

        private static FieldInfoVersioned Version(int number, string language, params FieldInfo[] fields)
        {
            return new FieldInfoVersioned { Number = number, Languages = new[] { new FieldLanguageInfo { Name = language, Fields = fields } } };
        }

        private static FieldInfo Field(Guid id, string value)
        {
            return new FieldInfo { Id = id, ValueBytes = Encoding.UTF8.GetBytes(value) };
        }

        private static string Text(FieldInfo field)
        {
            return Encoding.UTF8.GetString(field.ValueBytes);
        }
    }
}
