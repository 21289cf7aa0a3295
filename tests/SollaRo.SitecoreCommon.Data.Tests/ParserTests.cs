using System;
using System.Linq;
using SollaRo.SitecoreCommon.Data.Items;
using Xunit;
using static SollaRo.SitecoreCommon.Data.Tests.ItemFiles;

namespace SollaRo.SitecoreCommon.Data.Tests
{
  public class ParserTests
  {
    const string TitleField = "{75577384-3C97-45DA-A847-81B00500E250}";

    [Fact]
    public void ItemFileGivesPropertiesSharedAndVersionedFields()
    {
      var id = Guid.NewGuid();
      var parent = Guid.NewGuid();
      var text = Item(id, "/sitecore/content/Home", parent, "Sample Item", "{76036F5E-CBCE-46D1-AF0A-4143F9B557AA}",
        Field("{BA3F86A2-4A1C-4D78-B63D-91C2779C1B5E}", "__Sortorder", "100"),
        Field("{F1A1FE9E-A60C-4DDB-A3A0-BB5B29FE732E}", "__Renderings", "<r>\r\n  <d id=\"x\" />\r\n</r>"),
        Version("en", 1, Field(TitleField, "Title", "Hello"), Field(UpdatedField, "__Updated", "20200102T030405")),
        Version("en", 2, Field(TitleField, "Title", "Hello again"), Field(UpdatedField, "__Updated", "20210102T030405Z")),
        Version("da", 1, Field(TitleField, "Title", "Hej")));

      var item = Factory.GetItem(text);

      Assert.IsType<BaseItem>(item);
      Assert.Equal(id, item.ID);
      Assert.Equal("Home", item.Name);
      Assert.Equal("/sitecore/content/Home", item.Path);
      Assert.Equal("Sample Item", item.TemplateName);
      Assert.Equal(parent, item.Properties.GetGuidProperty("parent"));
      Assert.Same(text, item.RawText);

      var shared = item.Fields.Where(f => f.Language == null && f.Version == null).ToList();
      Assert.Equal(new[] { "__Sortorder", "__Renderings" }, shared.Select(f => f.Name));
      Assert.Equal("<r>\r\n  <d id=\"x\" />\r\n</r>", shared[1].Value);

      Assert.Equal(new[] { "en:1:Hello", "en:1:20200102T030405", "en:2:Hello again", "en:2:20210102T030405Z", "da:1:Hej" },
        item.Fields.Where(f => f.Language != null).Select(f => f.Language + ":" + f.Version + ":" + f.Value));
      Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), item.Statistics.Updated);
    }

    [Fact]
    public void YmlFileGivesTemplateWithBaseTemplatesAndLanguages()
    {
      var text = string.Join("\n",
        "---",
        "ID: \"5b1c5b0e-56b7-4c4b-9a8f-3f1b5b1a2c01\"",
        "Parent: \"b29ee504-861c-492f-95a3-0d890b6fca09\"",
        "Template: \"ab86861a-6030-46c5-b394-e8f99e8b87db\"",
        "Path: /sitecore/templates/Sample/Page",
        "DB: master",
        "SharedFields:",
        "- ID: \"12c33f3f-86c5-43a5-aeb4-5598cec45116\"",
        "  Hint: __Base template",
        "  Type: tree list",
        "  Value: |",
        "    {1930BBEB-7805-471A-A3BE-4858AC7CF696}",
        "    {4B5C1A33-0F35-4E1B-B5D1-2F6A2B3C4D5E}",
        "Languages:",
        "- Language: en",
        "  Fields:",
        "  - ID: \"b5e02ad9-d56f-4c41-a065-a133db87bdeb\"",
        "    Hint: __Display name",
        "    Value: \"\\\"Page\\\"\"",
        "  Versions:",
        "  - Version: 1",
        "    Fields:",
        "    - ID: \"d9cf14b1-fa16-4ba6-9288-e8a174d4d522\"",
        "      Hint: __Updated",
        "      Value: 20190506T070809Z",
        "");

      var item = Factory.GetItem(text);

      var template = Assert.IsType<TemplateItem>(item);
      Assert.Equal(new Guid("5b1c5b0e-56b7-4c4b-9a8f-3f1b5b1a2c01"), template.ID);
      Assert.Equal("Page", template.Name);
      Assert.Equal("master", template.Properties["database"]);
      Assert.Equal(new[] { new Guid("{1930BBEB-7805-471A-A3BE-4858AC7CF696}"), new Guid("{4B5C1A33-0F35-4E1B-B5D1-2F6A2B3C4D5E}") }, template.BaseTemplateIds);
      Assert.Equal(new[] { "::__Base template", "en::__Display name", "en:1:__Updated" },
        item.Fields.Select(f => f.Language + ":" + f.Version + ":" + f.Name));
      Assert.Equal("\"Page\"", item.Fields["__Display name"]);
      Assert.Equal(new DateTime(2019, 5, 6, 7, 8, 9), item.Statistics.Updated);
    }

    [Fact]
    public void YmlBlockValueKeepsAnEmptyLine()
    {
      var text = string.Join("\n",
        "---",
        "ID: \"5b1c5b0e-56b7-4c4b-9a8f-3f1b5b1a2c01\"",
        "Parent: \"b29ee504-861c-492f-95a3-0d890b6fca09\"",
        "Template: \"76036f5e-cbce-46d1-af0a-4143f9b557aa\"",
        "Path: /sitecore/content/Home",
        "DB: master",
        "SharedFields:",
        "- ID: \"a4f985d9-98b3-4b52-aaaf-4344f6e747c6\"",
        "  Hint: Text",
        "  Value: |",
        "    first",
        "",
        "    second",
        "");

      var item = Factory.GetItem(text);

      Assert.Equal("first" + Environment.NewLine + Environment.NewLine + "second", item.Fields["Text"]);
    }

    [Theory]
    [InlineData("----role----\r\nname: sitecore\\Developer\r\n\r\n----role-in-role----\r\nrolename: sitecore\\Author\r\n\r\n----role-in-role----\r\nrolename: sitecore\\Designer\r\n\r\n")]
    [InlineData("---\r\nRole: sitecore\\Developer\r\nMemberOf:\r\n- Role: sitecore\\Author\r\n- Role: sitecore\\Designer\r\n")]
    [InlineData("#ROLE BEGIN\r\nRole: sitecore\\Developer\r\n#ROLE END\r\n#Member BEGIN\r\nMember: sitecore\\Author\r\n#Member END\r\n#Member BEGIN\r\nMember: sitecore\\Designer\r\n#Member END\r\n")]
    public void RoleFileGivesNameAndMembers(string text)
    {
      var role = Factory.GetRole(text);

      Assert.Equal("sitecore\\Developer", role.RoleName);
      Assert.Equal(new[] { "sitecore\\Author", "sitecore\\Designer" }, role.Members);
      Assert.Same(text, role.RawText);
    }

    [Theory]
    [InlineData("not an item\r\n", "Item definition invalid. Item file must start with '----item----'")]
    [InlineData("----item----\r\nid: {5B1C5B0E-56B7-4C4B-9A8F-3F1B5B1A2C01}\r\nname: x\r\n\r\n", "Item definition not found")]
    [InlineData("----item----\r\ntemplatekey: x\r\n\r\n----field----\r\nname: Title\r\n\r\nHello\r\n", "Can't find field content length")]
    [InlineData("---\nID: \"not a guid\"\n", "Error: Invalid Guid found reading 'ID'\nline 2: ID: \"not a guid\"")]
    [InlineData("---\nID: \"5b1c5b0e-56b7-4c4b-9a8f-3f1b5b1a2c01\"\nTemplate: \"ab86861a-6030-46c5-b394-e8f99e8b87db\"\n", "Error: Invalid key found in yml file. Expecting 'Parent' found 'Template'.\nline 3: Template: \"ab86861a-6030-46c5-b394-e8f99e8b87db\"")]
    public void MalformedFileGivesTheParsersError(string text, string message)
    {
      var ex = Assert.Throws<ApplicationException>(() => Factory.GetItem(text));
      Assert.Equal(message, ex.Message);
    }
  }
}
