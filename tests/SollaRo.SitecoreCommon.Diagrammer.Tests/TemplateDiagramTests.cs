using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Xunit;

namespace SollaRo.SitecoreCommon.Diagrammer.Tests
{
    public class TemplateDiagramTests
    {
        [Fact]
        public void ShowsTemplatesWithFieldsAndInheritanceConnectors()
        {
            DiagramWindow.Run(false, window =>
            {
                Assert.Equal(new[] { "Article", "Folder", "Metadata", "News", "Page" }, window.ShapeNames);
                Assert.Equal(new[] { "Title", "Text" }, window.Shape("Page").Properties.Select(p => p.Name));
                Assert.Equal(
                    new[] { "Article>Metadata", "Article>Page", "News>Article" },
                    window.Connectors.Select(c => c.FromShape.Name + ">" + c.ToShape.Name).OrderBy(n => n));
                // bases are laid out above the templates deriving from them
                Assert.True(window.Shape("Page").Bounds.Bottom < window.Shape("Article").Bounds.Top);
                Assert.True(window.Shape("Article").Bounds.Bottom < window.Shape("News").Bounds.Top);
                Assert.Equal(new[] { "Test templates", "All Templates", "Licensed: No" }, window.StatusTexts);

                // the view paints the shape outlines
                var view = window.View;
                using (var bitmap = new Bitmap(view.Width, view.Height))
                {
                    view.DrawToBitmap(bitmap, new Rectangle(0, 0, view.Width, view.Height));
                    var page = window.Shape("Page").Bounds;
                    var pixel = bitmap.GetPixel((int)(page.X + page.Width / 2) + view.AutoScrollPosition.X, (int)page.Bottom + view.AutoScrollPosition.Y);
                    Assert.True(pixel.R < 100 && pixel.G < 100 && pixel.B < 100, pixel.ToString());
                }
            });
        }

        [Fact]
        public void ClickingATemplateMarksItsBasesAndDerivingTemplates()
        {
            DiagramWindow.Run(true, window =>
            {
                window.Click(window.Shape("Article"));

                Func<string, ShapeSelectedState> state = name => ((ShapeTag)window.Shape(name).Tag).State;
                Assert.Equal(ShapeSelectedState.Selected, state("Article"));
                Assert.Equal(ShapeSelectedState.Base, state("Page"));
                Assert.Equal(ShapeSelectedState.Base, state("Metadata"));
                Assert.Equal(ShapeSelectedState.Derived, state("News"));
                Assert.Equal(ShapeSelectedState.Default, state("Folder"));
                Assert.Same(Styles.ShapeBaseStrokeStyle, window.Shape("Page").Style.StrokeStyle);
                Assert.Same(Styles.ShapeDerivedStrokeStyle, window.Shape("News").Style.StrokeStyle);
                var newsToArticle = window.Connectors.Single(c => c.FromShape.Name == "News");
                Assert.Same(Styles.EdgeDerivedLineStyle, newsToArticle.Style.StrokeStyle);
            });
        }

        [Fact]
        public void ContextMenuCommandsNarrowToBasesOrDerivingTemplatesAndRemoveFilterRestores()
        {
            DiagramWindow.Run(true, window =>
            {
                var builder = window.CommandBars.ContextMenuBuilder;

                window.Click(window.Shape("Article"));
                builder.BuildContextMenu(window.Shape("Article")).Commands[0].Execute();
                Assert.Equal(new[] { "Article", "Metadata", "Page" }, window.ShapeNames);
                Assert.Equal("Filtered", window.StatusTexts[1]);

                builder.BuildContextMenu(window.Document).Commands.Single().Execute();
                Assert.Equal(5, window.Shapes.Count);
                Assert.Equal("All Templates", window.StatusTexts[1]);

                window.Click(window.Shape("Page"));
                builder.BuildContextMenu(window.Shape("Page")).Commands[1].Execute();
                Assert.Equal(new[] { "Article", "Page" }, window.ShapeNames);
            });
        }

        [Theory]
        [InlineData("Folder", false)]
        [InlineData("Article", true)]
        public void ShowBaseTemplatesIsOfferedOnlyForTemplatesWithMoreThanTheStandardTemplate(string template, bool enabled)
        {
            DiagramWindow.Run(true, window =>
            {
                var menu = window.CommandBars.ContextMenuBuilder.BuildContextMenu(window.Shape(template));
                Assert.Equal(enabled, menu.Commands[0].Enabled);
                // the document's menu offers Remove Filter only while filtered
                Assert.Empty(window.CommandBars.ContextMenuBuilder.BuildContextMenu(window.Document).Commands);
            });
        }

        [Fact]
        public void PreFilterLimitsTheTemplatesUntilTheToolbarRemovesTheFilter()
        {
            DiagramWindow.Run(true, window =>
            {
                Assert.Equal(new[] { "Article", "News" }, window.ShapeNames);
                Assert.Equal("Filtered", window.StatusTexts[1]);

                var removeFilter = window.Diagram.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripButton>()).Single(b => b.Text == "Remove Filter");
                for (int i = 0; i < 50 && !removeFilter.Enabled; i++)
                {
                    System.Threading.Thread.Sleep(20);
                    Application.DoEvents();
                }
                removeFilter.PerformClick();

                Assert.Equal(5, window.Shapes.Count);
                Assert.Equal("All Templates", window.StatusTexts[1]);
            }, templates => templates.Where(t => t.Name == "Article" || t.Name == "News"));
        }

        [Theory]
        [InlineData(false, 3)]
        [InlineData(true, 0)]
        public void FreeVersionDisablesStandardToolbarCommands(bool isFullVersion, int disabled)
        {
            DiagramWindow.Run(isFullVersion, window =>
            {
                var items = window.Diagram.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().ToList();
                Assert.Equal(disabled, items.Count(i => i.ToolTipText == "Not available in free version." && !i.Enabled));
                Assert.Equal(isFullVersion ? "Licensed: Yes" : "Licensed: No", window.StatusTexts[2]);
            });
        }

        [Fact]
        public void HelpCommandOpensTheSupportPage()
        {
            DiagramWindow.Run(true, window =>
            {
                var help = window.CommandBars.ToolbarsBuilder.CreateCommand(Commands.HelpCommand.COMMAND_ID, false);
                Assert.Equal("Help", help.Properties.Text);
                // Mono has no handler for web addresses here, so starting the browser fails there
                var error = Record.Exception(() => help.Execute());
                Assert.True(error == null || error is Win32Exception, error?.ToString());
            });
        }

        [Fact]
        public void ABaseWithoutBasesOfItsOwnIsLinked()
        {
            DiagramWindow.Run(true, window =>
            {
                Assert.Equal(
                    new[] { "Article>Metadata", "Article>Page", "News>Article" },
                    window.Connectors.Select(c => c.FromShape.Name + ">" + c.ToShape.Name).OrderBy(n => n));
            }, templates =>
            {
                // Page becomes a root template: it derives from no other template
                templates.Single(t => t.Name == "Page").BaseTemplateIds.Clear();
                return templates;
            });
        }

        [Fact]
        public void DoubleClickingATemplateRaisesShapeDoubleClicked()
        {
            DiagramWindow.Run(true, window =>
            {
                ShapeEventArgs raised = null;
                window.Diagram.ShapeDoubleClicked += (sender, e) => raised = e;
                window.Click(window.Shape("News"), MouseButtons.Left, 2);
                Assert.Equal("News", raised.Template.Name);
                Assert.Null(raised.DiagramData);
            });
        }
    }
}
