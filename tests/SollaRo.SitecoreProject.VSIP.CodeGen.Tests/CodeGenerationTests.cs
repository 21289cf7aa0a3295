using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.CodeGen.Tests
{
    public class CodeGenerationTests
    {
        /// <summary>Command 284 (Regenerate Code for All Projects): the T4 template runs for each item and the code lands in one file of the target project.</summary>
        [Fact]
        public void GeneratesCodeFileWithClassPerTemplate()
        {
            var host = new Host();

            var shown = Run(() => Host.Package.RegenerateCodeForAllProjects(null, EventArgs.Empty));

            Assert.Empty(shown);
            string code = File.ReadAllText(host.GeneratedFile);
            Assert.Contains("namespace Sample.Web.Models", code);
            Assert.Contains("public partial class Article", code);
            Assert.Contains("public string Title { get; set; }", code);
            Assert.Contains("public string Body { get; set; }", code);
            Assert.Contains("public partial class Page : Article", code);
            Assert.Contains("public string Summary { get; set; }", code);
            Assert.Contains("<Compile Include=\"Generated.cs\" />", File.ReadAllText(host.WebProject.FileName));
        }

        /// <summary>After a project reload only the items whose files changed since their code was cached are generated again.</summary>
        [Fact]
        public void RegeneratesOnlyChangedItems()
        {
            var host = new Host();
            Run(() => Host.Package.RegenerateCodeForAllProjects(null, EventArgs.Empty));
            var cached = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            foreach (string file in Directory.GetFiles(Path.Combine(host.Folder, "Sample.Tds", "sitecore"), "*.item", SearchOption.AllDirectories))
                File.SetLastWriteTimeUtc(file, cached.AddHours(-1));
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(host.CachedCode(Host.ArticleId))))
                File.SetLastWriteTimeUtc(file, cached);
            File.SetLastWriteTimeUtc(host.ItemFile("sitecore/templates/Sample/Page"), DateTime.UtcNow);

            var shown = Run(() => Manager.RegenerateAllChangedFiles(host.Project));

            Assert.Empty(shown);
            Assert.Equal(cached, File.GetLastWriteTimeUtc(host.CachedCode(Host.ArticleId)));
            Assert.NotEqual(cached, File.GetLastWriteTimeUtc(host.CachedCode(Host.PageId)));
            string code = File.ReadAllText(host.GeneratedFile);
            Assert.Contains("public partial class Article", code);
            Assert.Contains("public partial class Page : Article", code);
        }

        /// <summary>Command 286 (Export Code Generation File): the template models go to a .codegen.bin that another project reads back as its reference file.</summary>
        [Fact]
        public void ExportsCodeGenFileThatReadsBack()
        {
            var host = new Host();
            string file = Path.Combine(host.Folder, "Sample.Tds", "Sample.Tds.codegen.bin");

            var shown = Run(() => host.Project.ExportCodeGenerationFile(file));

            Assert.Empty(shown);
            var source = new CodeGenDataSource();
            source.AddBinaryFileReference(file);
            var article = source.ExternalReferencedTemplates[new Guid(Host.ArticleId)];
            Assert.Equal(new[] { "Title", "Body" }, article.Fields.Select(f => f.Name).OrderByDescending(n => n));
            Assert.Equal("Rich Text", article.Fields.Single(f => f.Name == "Body").Type);
            Assert.Equal("Article", source.ExternalReferencedTemplates[new Guid(Host.PageId)].BaseTemplates.Single().Name);
        }

        /// <summary>A template that does not compile: the error goes to the output window and the user is told.</summary>
        [Fact]
        public void ReportsTemplateErrorInOutput()
        {
            var host = new Host(Host.ModelTemplate.Replace("template.Name", "template.NoSuchName"));

            var shown = Run(() => Host.Package.RegenerateCodeForAllProjects(null, EventArgs.Empty));

            Assert.Contains(shown, text => text.Contains(Resources.WarningErrosDuringCodeGeneration));
            Assert.Contains("ERROR : on line", host.Output);
            Assert.Contains("NoSuchName", host.Output);
            Assert.Contains("An error occured while generating code for item '/sitecore/templates/Sample/Article'", File.ReadAllText(host.GeneratedFile));
        }

        /// <summary>So many template errors that the user is asked whether to go on, and declines: the code generated so far is still written.</summary>
        [Fact]
        public void WritesCodeWhenStoppedAfterManyErrors()
        {
            var host = new Host(Host.ModelTemplate.Replace("<#= template.Name #>", "<# var a = template.NoSuchName1; var b = template.NoSuchName2; var c = template.NoSuchName3; var d = template.NoSuchName4; #>"));

            var shown = Run(() => Host.Package.RegenerateCodeForAllProjects(null, EventArgs.Empty));

            Assert.Contains(shown, text => text.Contains(Resources.WarningExcessiveCodeGenErrors));
            Assert.Contains("An error occured while generating code for item", File.ReadAllText(host.GeneratedFile));
        }

        private static List<string> Run(Action job)
        {
            var shown = new List<string>();
            using (var closer = new Timer { Interval = 200 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        shown.Add(string.Join(" ", AllText(form).Where(t => !string.IsNullOrEmpty(t))));
                        form.DialogResult = DialogResult.OK;
                    }
                };
                closer.Start();
                job();
            }
            return shown;
        }

        private static IEnumerable<string> AllText(Control control)
        {
            yield return control.Text;
            foreach (Control child in control.Controls)
            {
                foreach (string text in AllText(child))
                {
                    yield return text;
                }
            }
        }
    }
}
