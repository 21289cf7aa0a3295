using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreItemMerge.Contracts;
using SollaRo.SitecoreItemMerge.Controllers;
using SollaRo.SitecoreItemMerge.DataLayer;
using SollaRo.SitecoreItemMerge.ViewModel;
using SollaRo.SitecoreItemMerge.ViewModel.Contracts;
using SyreVan.Library.LicenseManager;
using Xunit;

namespace SollaRo.SitecoreItemMerge.Tests
{
    public class ItemMergeTests : IDisposable
    {
        const string TitleId = "{75577384-3C97-45DA-A847-81B00500E250}";
        const string TextId = "{A60ACD61-A6DB-4182-8329-C957982CEC74}";
        const string SortorderId = "{BA3F86A8-4A1C-4D88-9B24-A8E5F0A4C3D1}";
        const string RevisionId = "{8CDC337E-A112-42FB-BBB4-4143751E123F}";

        static ItemMergeTests()
        {
            var registry = Path.Combine(Path.GetTempPath(), "itemmerge-registry-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Registry.CurrentUser.CreateSubKey("SOFTWARE").Dispose();
        }

        readonly string _folder = Path.Combine(Path.GetTempPath(), "itemmerge-" + Guid.NewGuid().ToString("N"));

        public ItemMergeTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        static string Field(string id, string name, string value)
        {
            return $"----field----\nfield: {id}\nname: {name}\nkey: {name.ToLower()}\ncontent-length: {value.Length}\n\n{value}\n";
        }

        string WriteItem(string fileName, string title, string text, string sortorder, string revision = "1")
        {
            var content = "----item----\nversion: 1\nid: {110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9}\ndatabase: master\npath: /sitecore/content/Home\n"
                + "parent: {0DE95AE4-41AB-4D01-9EB0-67441B7C2450}\nname: Home\nmaster: {00000000-0000-0000-0000-000000000000}\n"
                + "template: {76036F5E-CBCE-46D1-AF0A-4143F9B557AA}\ntemplatekey: Sample Item\n\n"
                + (sortorder != null ? Field(SortorderId, "__Sortorder", sortorder) : "")
                + "----version----\nlanguage: en\nversion: 1\nrevision: 1\n\n"
                + Field(TitleId, "Title", title) + (text != null ? Field(TextId, "Text", text) : "")
                + (revision != null ? Field(RevisionId, "__Revision", revision) : "");
            var path = Path.Combine(_folder, fileName);
            File.WriteAllText(path, content);
            return path;
        }

        static IEnumerable<T> Flatten<T>(IEnumerable<ISplittableTreeItem> items)
        {
            foreach (var item in items)
            {
                if (item is T) yield return (T)item;
                var folder = item as CompareFolderView;
                if (folder != null)
                    foreach (var child in Flatten<T>(folder.Items)) yield return child;
            }
        }

        CompareAndMergeEngine Load(string baseFile, string sourceFile, string targetFile, out SollaRo.SitecoreCommon.Data.Items.IItem baseItem)
        {
            baseItem = Factory.GetItem(File.ReadAllText(baseFile));
            var engine = new CompareAndMergeEngine();
            engine.LoadItems(baseItem, Factory.GetItem(File.ReadAllText(sourceFile)), Factory.GetItem(File.ReadAllText(targetFile)));
            return engine;
        }

        static ResolvedValueView Select(CompareAndMergeEngine engine, CompareFieldView field, bool fromSource)
        {
            return engine.SelectFieldValue(Guid.Parse(field.Id), fromSource ? field.SourceName : field.TargetName, field.Language, field.Version,
                fromSource ? field.SourceValue : field.TargetValue);
        }

        string Save(SollaRo.SitecoreCommon.Data.Items.IItem item)
        {
            var output = Path.Combine(_folder, "merged.item");
            using (var writer = new StreamWriter(output))
            {
                item.Save(writer);
            }
            return output;
        }

        [Fact]
        public void MergesChangesOfBothSidesIntoTheOutputFile()
        {
            SollaRo.SitecoreCommon.Data.Items.IItem baseItem;
            var engine = Load(WriteItem("base.item", "Home", "Welcome", null),
                WriteItem("source.item", "Home page", "Welcome", null),
                WriteItem("target.item", "Home", "Welcome to the site", "100"), out baseItem);

            var fields = Flatten<CompareFieldView>(engine.GetCompareResult()).ToDictionary(f => f.SourceName);
            Assert.Equal(FieldCompareState.SourceDifferent, fields["Title"].CompareState);
            Assert.Equal(FieldCompareState.TargetDifferent, fields["Text"].CompareState);
            Assert.Equal(FieldCompareState.TargetAdd, fields["__Sortorder"].CompareState);
            Assert.Equal(FieldCompareState.Same, fields["__Revision"].CompareState);

            Select(engine, fields["Title"], true);
            Select(engine, fields["Text"], false);
            Select(engine, fields["__Sortorder"], false);

            var merged = Factory.GetItem(File.ReadAllText(Save(baseItem)));
            Assert.Equal("Home page", merged.Fields["Title"]);
            Assert.Equal("Welcome to the site", merged.Fields["Text"]);
            Assert.Equal("100", merged.Fields["__Sortorder"]);
            Assert.Equal("en", merged.Fields.First(f => f.Name == "Title").Language);
            Assert.Null(merged.Fields.First(f => f.Name == "__Sortorder").Language);
        }

        [Fact]
        public void ConflictIsResolvedByTheChosenSideAndUndone()
        {
            SollaRo.SitecoreCommon.Data.Items.IItem baseItem;
            var engine = Load(WriteItem("base.item", "Home", "Welcome", null),
                WriteItem("source.item", "Home A", "Welcome", null),
                WriteItem("target.item", "Home B", "Welcome", null), out baseItem);

            var title = Flatten<CompareFieldView>(engine.GetCompareResult()).Single(f => f.SourceName == "Title");
            Assert.Equal(FieldCompareState.BothDifferentFromEachOther, title.CompareState);
            Assert.Equal(MergeState.UnResolved, title.ResolvedTreeItem.MergeState);

            var resolved = Select(engine, title, false);
            Assert.Equal(MergeState.Resolved, resolved.MergeState);
            Assert.Equal("Home B", Factory.GetItem(File.ReadAllText(Save(baseItem))).Fields["Title"]);

            resolved = engine.UnselectFieldValue(Guid.Parse(title.Id), title.Language, title.Version);
            Assert.Equal(MergeState.UnResolved, resolved.MergeState);
            Assert.Equal("Home", Factory.GetItem(File.ReadAllText(Save(baseItem))).Fields["Title"]);
        }

        [Fact]
        public void FieldRemovedByTheChosenSideComesBackWhenUndone()
        {
            SollaRo.SitecoreCommon.Data.Items.IItem baseItem;
            var engine = Load(WriteItem("base.item", "Home", "Welcome", null),
                WriteItem("source.item", "Home", null, null),
                WriteItem("target.item", "Home", "Welcome", null), out baseItem);

            var text = Flatten<CompareFieldView>(engine.GetCompareResult()).Single(f => f.TargetName == "Text");
            Assert.Equal(FieldCompareState.SourceRemove, text.CompareState);

            Select(engine, text, true);
            Assert.Null(Factory.GetItem(File.ReadAllText(Save(baseItem))).Fields["Text"]);

            engine.UnselectFieldValue(Guid.Parse(text.Id), text.Language, text.Version);
            Assert.Equal("Welcome", Factory.GetItem(File.ReadAllText(Save(baseItem))).Fields["Text"]);
        }

        [Fact]
        public void VersionWithoutRevisionFieldIsSaved()
        {
            SollaRo.SitecoreCommon.Data.Items.IItem baseItem;
            var engine = Load(WriteItem("base.item", "Home", "Welcome", null, null),
                WriteItem("source.item", "Home page", "Welcome", null, null),
                WriteItem("target.item", "Home", "Welcome", null, null), out baseItem);

            Select(engine, Flatten<CompareFieldView>(engine.GetCompareResult()).Single(f => f.SourceName == "Title"), true);

            var merged = File.ReadAllText(Save(baseItem));
            Assert.Contains("revision: \n", merged.Replace("\r\n", "\n"));
            Assert.Equal("Home page", Factory.GetItem(merged).Fields["Title"]);
        }

        [Fact]
        public void StartEndsAtTheRefusedLicenseCheckWithExitCode100()
        {
            var services = new TestFrameworkServices(new[] { "SollaRo.SitecoreItemMerge.exe",
                WriteItem("base.item", "Home", "Welcome", null), WriteItem("source.item", "Home A", "Welcome", null),
                WriteItem("target.item", "Home B", "Welcome", null), Path.Combine(_folder, "merged.item") });

            var exit = Assert.Throws<ExitException>(() => new ItemMergeController(services));

            Assert.Equal(100, exit.Code);
            Assert.Equal(new[] { Properties.Resources.License_NoLicenseInfo }, services.Messages);
            Assert.False(File.Exists(Path.Combine(_folder, "merged.item")));
        }

        class ExitException : Exception
        {
            public ExitException(int code) { Code = code; }
            public int Code { get; }
        }

        class TestFrameworkServices : IFrameworkServices
        {
            readonly string[] _args;
            public TestFrameworkServices(string[] args) { _args = args; }
            public List<string> Messages { get; } = new List<string>();
            public string[] GetArguments() { return _args; }
            public bool IsInDesignMode() { return false; }
            public void Exit(int code) { throw new ExitException(code); }
            public void ShowErrorMessage(string message) { Messages.Add(message); }
            public LicenseKeyInfo LoadLicense() { return new LicenseKeyInfo { Owner = "Test Owner", Key = "NOT-A-LICENSE-KEY" }; }
        }
    }
}
