using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.Filters;
using Nevron.Diagram.WinForm;
using Nevron.Diagram.WinForm.Commands;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Items;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SollaRo.SitecoreCommon.Diagrammer.Tests
{
    /// <summary>
    /// A few templates: Article derives from Page and Metadata, News from Article; Page, Metadata
    /// and Folder derive from the standard template only.
    /// </summary>
    internal class TestTemplates : SitecoreDataSource
    {
        internal const string StandardTemplateId = "{1930BBEB-7805-471A-A3BE-4858AC7CF696}";

        public TestTemplates()
        {
            Items = new List<IItem>();
            var page = Add("Page", StandardTemplateId, "Title:Single-Line Text", "Text:Rich Text");
            var metadata = Add("Metadata", StandardTemplateId, "Keywords:Multi-Line Text");
            var article = Add("Article", page.ID + "|" + metadata.ID, "Author:Single-Line Text");
            Add("News", article.ID.ToString(), "Date:Date");
            Add("Folder", StandardTemplateId);
        }

        public override string Description
        {
            get { return "Test templates"; }
        }

        public override IItem GetItem(Guid g)
        {
            return Items.FirstOrDefault(i => i.ID == g);
        }

        TemplateItem Add(string name, string baseIds, params string[] fields)
        {
            var template = new TemplateItem(this);
            template.Properties.Add("id", Guid.NewGuid().ToString("B"));
            template.Properties.Add("name", name);
            template.Properties.Add("path", "/sitecore/templates/Test/" + name);
            foreach (var id in baseIds.Split('|'))
            {
                template.BaseTemplateIds.Add(new Guid(id));
            }
            var section = new TemplateSectionItem(this);
            section.Properties.Add("id", Guid.NewGuid().ToString("B"));
            section.Properties.Add("name", "Data");
            foreach (var field in fields)
            {
                var item = new TemplateFieldItem(this);
                item.Properties.Add("id", Guid.NewGuid().ToString("B"));
                item.Properties.Add("name", field.Split(':')[0]);
                item.Properties.Add("type", field.Split(':')[1]);
                section.Children.Add(item);
            }
            template.Children.Add(section);
            Items.Add(template);
            return template;
        }
    }

    /// <summary>
    /// Shows a TemplateDiagram in a form on its own STA thread, as its hosts do.
    /// </summary>
    internal sealed class DiagramWindow : IDisposable
    {
        readonly Form form;

        DiagramWindow(bool isFullVersion, ISitecoreDataSource source, Func<IEnumerable<TemplateItem>, IEnumerable<TemplateItem>> preFilter)
        {
            form = new Form { Width = 1000, Height = 700 };
            Diagram = new TemplateDiagram(isFullVersion) { DataSource = source, Dock = DockStyle.Fill };
            if (preFilter != null) Diagram.PreFilter = preFilter(source.Templates).ToList();
            form.Controls.Add(Diagram);
            form.Show();
            Diagram.LoadDiagram();
            Application.DoEvents();
        }

        internal TemplateDiagram Diagram { get; private set; }

        internal NDrawingView View
        {
            get { return Diagram.Controls.OfType<NDrawingView>().Single(); }
        }

        internal NDrawingDocument Document
        {
            get { return View.Document; }
        }

        internal NDiagramCommandBarsManager CommandBars
        {
            get { return (NDiagramCommandBarsManager)typeof(TemplateDiagram).GetField("commandBarsManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Diagram); }
        }

        internal List<NUmlShape> Shapes
        {
            get { return Document.ActiveLayer.Children(NFilters.Shape2D).Cast<NUmlShape>().ToList(); }
        }

        internal List<NRoutableConnector> Connectors
        {
            get { return Document.ActiveLayer.Children(NFilters.TypeNShape).OfType<NRoutableConnector>().ToList(); }
        }

        internal NUmlShape Shape(string name)
        {
            return Shapes.Single(s => s.Name == name);
        }

        internal string[] ShapeNames
        {
            get { return Shapes.Select(s => s.Name).OrderBy(n => n).ToArray(); }
        }

        internal string[] StatusTexts
        {
            get { return Diagram.Controls.OfType<StatusBar>().Single().Panels.Cast<StatusBarPanel>().Select(p => p.Text).ToArray(); }
        }

        /// <summary>
        /// Presses and releases the mouse button over the middle of a shape.
        /// </summary>
        internal void Click(NShape shape, MouseButtons button = MouseButtons.Left, int clicks = 1)
        {
            var point = new System.Drawing.Point(
                (int)(shape.Bounds.X + shape.Bounds.Width / 2) + View.AutoScrollPosition.X,
                (int)(shape.Bounds.Y + shape.Bounds.Height / 2) + View.AutoScrollPosition.Y);
            var args = new MouseEventArgs(button, clicks, point.X, point.Y, 0);
            Invoke(clicks == 2 ? "OnMouseDoubleClick" : "OnMouseDown", args);
            if (clicks == 1) Invoke("OnMouseUp", args);
        }

        void Invoke(string method, MouseEventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(View, new object[] { args });
        }

        internal static void Run(bool isFullVersion, Action<DiagramWindow> test, Func<IEnumerable<TemplateItem>, IEnumerable<TemplateItem>> preFilter = null)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var window = new DiagramWindow(isFullVersion, new TestTemplates(), preFilter))
                    {
                        test(window);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
        }
    }
}
