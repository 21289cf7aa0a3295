using System;
using System.IO;
using System.Linq;
using SollaRo.SitecoreCommon.Data.Items;
using Xunit;
using static SollaRo.SitecoreCommon.Data.Tests.ItemFiles;

namespace SollaRo.SitecoreCommon.Data.Tests
{
  public class TreeTests : IDisposable
  {
    static readonly Guid Root = Guid.NewGuid(), Templates = Guid.NewGuid(), Page = Guid.NewGuid(), Content = Guid.NewGuid(),
      Title = Guid.NewGuid(), StandardValues = Guid.NewGuid(), Loose = Guid.NewGuid();
    static readonly Guid StandardTemplate = new Guid("{1930BBEB-7805-471A-A3BE-4858AC7CF696}"), Other = new Guid("{4B5C1A33-0F35-4E1B-B5D1-2F6A2B3C4D5E}");

    readonly string _folder = NewFolder();

    public TreeTests()
    {
      Write(_folder, "sitecore.item", Item(Root, "/sitecore", Guid.Empty, "Root", "{C6576836-910C-4A3D-BA03-C277DBD3B827}"));
      Write(_folder, "sitecore/templates.item", Item(Templates, "/sitecore/templates", Root, "Main section", "{E3E2D58C-DF95-4230-ADC9-279924CECE84}"));
      Write(_folder, "sitecore/templates/Page.item", Item(Page, "/sitecore/templates/Page", Templates, "Template", TemplateId,
        Field(BaseTemplateField, "__Base template", StandardTemplate.ToString("B").ToUpper() + "|" + Other.ToString("B").ToUpper())));
      Write(_folder, "sitecore/templates/Page/Content.item", Item(Content, "/sitecore/templates/Page/Content", Page, "Template section", SectionId));
      Write(_folder, "sitecore/templates/Page/Content/Title.item", Item(Title, "/sitecore/templates/Page/Content/Title", Content, "Template field", FieldId,
        Field("{AB162CC0-DC80-4ABF-8871-998EE5D7BA32}", "Type", "Single-Line Text")));
      Write(_folder, "sitecore/templates/Page/__Standard Values.item", Item(StandardValues, "/sitecore/templates/Page/__Standard Values", Page, "Page", Page.ToString("B")));
      Write(_folder, "orphans/Loose.item", Item(Loose, "/sitecore/content/Loose", Guid.NewGuid(), "Sample Item", "{76036F5E-CBCE-46D1-AF0A-4143F9B557AA}"));
    }

    public void Dispose()
    {
      Directory.Delete(_folder, true);
    }

    [Fact]
    public void GetTemplateLoadsSectionsAndFieldsFromTheFolder()
    {
      var template = Factory.GetTemplate(Path.Combine(_folder, "sitecore", "templates", "Page.item"));

      Assert.Equal(Page, template.ID);
      Assert.Equal(new[] { StandardTemplate, Other }, template.BaseTemplateIds);
      Assert.Equal(2, template.Children.Count);
      var section = Assert.Single(template.Sections);
      Assert.Equal("Content", section.Name);
      var field = Assert.Single(section.OwnFields);
      Assert.Equal("Title", field.Name);
      Assert.Equal("Single-Line Text", field.Fields["Type"]);
    }

    [Fact]
    public void SerializedTreeFindsItemsByIdAndTheTemplates()
    {
      var source = new SerializedTreeDataSource(_folder);

      Assert.Equal(new[] { Root, Loose }, source.Items.Select(i => i.ID).OrderBy(i => i == Loose));
      var title = Assert.IsType<TemplateFieldItem>(source.GetItem(Title));
      Assert.Equal("/sitecore/templates/Page/Content/Title", title.Path);
      Assert.Null(source.GetItem(Guid.NewGuid()));
      var template = Assert.Single(source.Templates);
      Assert.Equal(Page, template.ID);
      Assert.Equal("Title", template.Sections.Single().OwnFields.Single().Name);
      Assert.Same(source, template.DataSource);
    }
  }
}
