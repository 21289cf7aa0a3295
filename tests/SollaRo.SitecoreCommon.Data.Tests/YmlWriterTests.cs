using System;
using System.IO;
using System.Linq;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.IO;
using Xunit;
using static SollaRo.SitecoreCommon.Data.Tests.ItemFiles;

namespace SollaRo.SitecoreCommon.Data.Tests
{
  public class YmlWriterTests
  {
    // Writes an .item file as .yml the way the package's upgrade to yml does, then reads it back.
    [Fact]
    public void ItemWrittenAsYmlReadsBackTheSame()
    {
      var item = Factory.GetItem(Item(Guid.NewGuid(), "/sitecore/templates/Page", Guid.NewGuid(), "Template", TemplateId,
        Field(BaseTemplateField, "__Base template", "{1930BBEB-7805-471A-A3BE-4858AC7CF696}"),
        Field("{F1A1FE9E-A60C-4DDB-A3A0-BB5B29FE732E}", "__Renderings", "<r>\r\n\r\n  - <d />\r\n</r>"),
        Field("{BA3F86A2-4A1C-4D78-B63D-91C2779C1B5E}", "__Sortorder", ""),
        Version("en", 1, Field("{75577384-3C97-45DA-A847-81B00500E250}", "Title", "\"quoted\""), Field("{65885C44-8FCD-4A7F-94F1-EE63703FE193}", "Text", "|")),
        Version("en", 2, Field("{75577384-3C97-45DA-A847-81B00500E250}", "Title", " padded ")),
        Version("da", 1, Field("{75577384-3C97-45DA-A847-81B00500E250}", "Title", "Hej: du"))));

      var text = new StringWriter();
      text.WriteLine("---");
      var writer = new YmlWriter(text);
      writer.WriteKeyValue("ID", item.ID.ToString("D"));
      writer.WriteKeyValue("Parent", Guid.Parse(item.Properties["parent"]).ToString("D"));
      writer.WriteKeyValue("Template", Guid.Parse(item.Properties["template"]).ToString("D"));
      writer.WriteKeyValue("Path", item.Properties["path"]);
      writer.WriteKeyValue("DB", item.Properties["database"]);
      writer.WriteKey("SharedFields");
      WriteFields(writer, item.Fields.Where(f => string.IsNullOrEmpty(f.Language) && !f.Version.HasValue));
      writer.WriteKey("Languages");
      writer.Indent();
      foreach (var language in item.Fields.Where(f => !string.IsNullOrEmpty(f.Language)).GroupBy(f => f.Language))
      {
        writer.BeginYmlList("Language", language.Key);
        writer.WriteKey("Versions");
        writer.Indent();
        foreach (var version in language.GroupBy(f => f.Version.Value))
        {
          writer.BeginYmlList("Version", version.Key.ToString());
          writer.WriteKey("Fields");
          WriteFields(writer, version);
        }
        writer.Outdent();
      }
      writer.Outdent();

      var read = Factory.GetItem(text.ToString());

      Assert.IsType<Data.Items.TemplateItem>(read);
      Assert.Equal(item.ID, read.ID);
      Assert.Equal(item.Properties.GetGuidProperty("parent"), read.Properties.GetGuidProperty("parent"));
      Assert.Equal(item.Path, read.Path);
      Assert.Equal(item.Fields.Select(Describe), read.Fields.Select(Describe));
    }

    static void WriteFields(YmlWriter writer, System.Collections.Generic.IEnumerable<Field> fields)
    {
      writer.Indent();
      foreach (var field in fields)
      {
        writer.BeginYmlList("ID", field.ID.ToString("D"));
        writer.WriteKeyValue("Hint", field.Name);
        writer.WriteKeyValue("Value", field.Value);
      }
      writer.Outdent();
    }

    static string Describe(Field f)
    {
      return f.ID + "|" + f.Name + "|" + f.Language + "|" + f.Version + "|" + f.Value.Replace("\r\n", "\n");
    }
  }
}
