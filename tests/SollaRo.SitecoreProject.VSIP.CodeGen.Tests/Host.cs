using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP;
using VisualStudioHost;

namespace SollaRo.SitecoreProject.VSIP.CodeGen.Tests
{
    /// <summary>
    /// What Visual Studio does for the package's code generation here: a solution with a web project and a
    /// Sitecore project with a few templates and a T4 template, the IDE's services, and the project loaded
    /// as the project factory does.
    /// </summary>
    internal class Host
    {
        public const string ArticleId = "{1A000001-0000-4000-8000-000000000001}";
        public const string PageId = "{1A000002-0000-4000-8000-000000000002}";
        private const string TemplateTemplate = "{AB86861A-6030-46C5-B394-E8F99E8B87DB}";
        private const string SectionTemplate = "{E269FBB5-3750-427A-9149-7AA950B49301}";
        private const string FieldTemplate = "{455A3E98-A627-4B40-8035-E683A0331AC7}";
        private const string FolderTemplate = "{0437FEE2-44C9-46A6-ABE9-28858D9FEE8C}";

        public const string ModelTemplate =
            "<#@ template language=\"C#\" #>\r\n" +
            "<#@ assembly name=\"SollaRo.SitecoreProject.VSIP2019\" #>\r\n" +
            "<#@ import namespace=\"SollaRo.SitecoreProject.VSIP.CodeGeneration.Models\" #>\r\n" +
            "<#@ import namespace=\"System.Linq\" #>\r\n" +
            "<#@ parameter name=\"Model\" type=\"SollaRo.SitecoreProject.VSIP.CodeGeneration.Models.SitecoreItem\" #>\r\n" +
            "<#@ parameter name=\"DefaultNamespace\" type=\"System.String\" #>\r\n" +
            "<# var template = Model as SitecoreTemplate; if (template != null) { #>\r\n" +
            "namespace <#= DefaultNamespace #>\r\n" +
            "{\r\n" +
            "    public partial class <#= template.Name #><# if (template.BaseTemplates.Any()) { #> : <#= template.BaseTemplates.First().Name #><# } #>\r\n" +
            "    {\r\n" +
            "<# foreach (var field in template.Fields) { #>\r\n" +
            "        public string <#= field.Name #> { get; set; }\r\n" +
            "<# } #>\r\n" +
            "    }\r\n" +
            "}\r\n" +
            "<# } #>\r\n";

        static Host()
        {
            // Mono keeps the registry in files: use a fresh one, before anything reads the registry.
            string registry = Path.Combine(Path.GetTempPath(), "vsip-codegen-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            // Microsoft.Build finds its tool set through MSBUILD_EXE_PATH; under Mono that is xbuild's.
            if (Environment.GetEnvironmentVariable("MSBUILD_EXE_PATH") == null)
            {
                Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", "/usr/lib/mono/xbuild/14.0/bin/xbuild.exe");
            }
            UserSettings.Default.UpgradeSettings = false;
            UserSettings.Default.DisableTelemetryPopup = true;
            UserSettings.Default.BackgroundCacheLoading = false;
            Package = new SitecoreProjectPackage();
            Services = new HostServices(Path.Combine(Path.GetTempPath(), "Sample.sln"));
            Services.Site();
        }

        private readonly int outputStart;

        public Host(string modelTemplate = ModelTemplate)
        {
            Folder = Path.Combine(Path.GetTempPath(), "vsip-codegen-" + Guid.NewGuid().ToString("N"));
            WriteSolution(modelTemplate);

            Services.Solution.Close();
            outputStart = Services.Dte.OutputWindow.TextOf("Sitecore Connector").Length;
            WebProject = new CodeProject(Path.Combine(Folder, "Sample.Web", "Sample.Web.csproj"));
            Services.Solution.AddProject(WebProject);

            Project = new SitecoreProjectNode(Package);
            Project.BuildEngine = new ProjectCollection();
            Project.Package = Package;
            Project.SetSite(Services);
            Project.InitFileChangeListener();
            Guid guid = Guid.Empty;
            int canceled;
            Project.Load(Path.Combine(Folder, "Sample.Tds", "Sample.Tds.scproj"), Path.Combine(Folder, "Sample.Tds"), "Sample.Tds", 0, ref guid, out canceled);
            Services.Solution.AddProject(Project);
            // The IDE makes the project's configuration the active one once it is open.
            Project.GlobalSolutionEvents.OnActiveProjectCfgChange(Project);
        }

        public static SitecoreProjectPackage Package { get; private set; }

        public string Folder { get; private set; }

        public static HostServices Services { get; private set; }

        public CodeProject WebProject { get; private set; }

        public SitecoreProjectNode Project { get; private set; }

        public string GeneratedFile { get { return Path.Combine(Folder, "Sample.Web", "Generated.cs"); } }

        public string Output { get { return Services.Dte.OutputWindow.TextOf("Sitecore Connector").Substring(outputStart); } }

        public string ItemFile(string path)
        {
            return Path.Combine(new[] { Folder, "Sample.Tds" }.Concat(path.Split('/')).ToArray()) + ".item";
        }

        public string CachedCode(string id)
        {
            return Path.Combine(Folder, "Sample.Tds", "obj", "T4RenderCache", new Guid(id).ToString("N") + ".txt");
        }

        private void WriteSolution(string modelTemplate)
        {
            Write("Sample.Web/Sample.Web.csproj",
                "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n" +
                "  <PropertyGroup>\r\n    <RootNamespace>Sample.Web.Models</RootNamespace>\r\n  </PropertyGroup>\r\n" +
                "</Project>\r\n");

            string[] items =
            {
                Item("{1A000010-0000-4000-8000-000000000010}", "/sitecore/templates", "{11111111-1111-1111-1111-111111111111}", "Template Folder", FolderTemplate),
                Item("{1A000011-0000-4000-8000-000000000011}", "/sitecore/templates/Sample", "{1A000010-0000-4000-8000-000000000010}", "Template Folder", FolderTemplate),
                Item(ArticleId, "/sitecore/templates/Sample/Article", "{1A000011-0000-4000-8000-000000000011}", "Template", TemplateTemplate),
                Item("{1A000003-0000-4000-8000-000000000003}", "/sitecore/templates/Sample/Article/Data", ArticleId, "Template section", SectionTemplate),
                Item("{1A000004-0000-4000-8000-000000000004}", "/sitecore/templates/Sample/Article/Data/Title", "{1A000003-0000-4000-8000-000000000003}", "Template field", FieldTemplate, Field("{AB162CC0-DC80-4ABF-8871-998EE5D7BA32}", "Type", "Single-Line Text")),
                Item("{1A000005-0000-4000-8000-000000000005}", "/sitecore/templates/Sample/Article/Data/Body", "{1A000003-0000-4000-8000-000000000003}", "Template field", FieldTemplate, Field("{AB162CC0-DC80-4ABF-8871-998EE5D7BA32}", "Type", "Rich Text")),
                Item(PageId, "/sitecore/templates/Sample/Page", "{1A000011-0000-4000-8000-000000000011}", "Template", TemplateTemplate, Field("{12C33F3F-86C5-43A5-AEB4-5598CEC45116}", "__Base template", ArticleId)),
                Item("{1A000006-0000-4000-8000-000000000006}", "/sitecore/templates/Sample/Page/Content", PageId, "Template section", SectionTemplate),
                Item("{1A000007-0000-4000-8000-000000000007}", "/sitecore/templates/Sample/Page/Content/Summary", "{1A000006-0000-4000-8000-000000000006}", "Template field", FieldTemplate, Field("{AB162CC0-DC80-4ABF-8871-998EE5D7BA32}", "Type", "Multi-Line Text")),
            };
            Write("Sample.Tds/Code Generation Templates/Model.tt", modelTemplate);
            Write("Sample.Tds/Sample.Tds.scproj",
                "<Project ToolsVersion=\"4.0\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\r\n" +
                "  <PropertyGroup>\r\n" +
                "    <Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>\r\n" +
                "    <ProjectGuid>{3C2E4D1A-6B7F-4A8E-9D0C-1E2F3A4B5C6E}</ProjectGuid>\r\n" +
                "    <SitecoreDatabase>master</SitecoreDatabase>\r\n" +
                "    <SitecoreWebUrl>http://127.0.0.1:1</SitecoreWebUrl>\r\n" +
                "    <EnableCodeGeneration>True</EnableCodeGeneration>\r\n" +
                "    <CodeGenTargetProject>Sample.Web</CodeGenTargetProject>\r\n" +
                "    <CodeGenFile>Generated.cs</CodeGenFile>\r\n" +
                "    <BaseTransformFile>Model.tt</BaseTransformFile>\r\n" +
                "  </PropertyGroup>\r\n" +
                "  <ItemGroup>\r\n" +
                string.Concat(items.Select(path => "    <SitecoreItem Include=\"" + path.Replace('/', '\\') + ".item\" />\r\n")) +
                "    <CodeGenTemplate Include=\"Code Generation Templates\\Model.tt\" />\r\n" +
                "  </ItemGroup>\r\n" +
                "</Project>\r\n");
        }

        private string Item(string id, string path, string parent, string templateKey, string template, params string[] fields)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Write("Sample.Tds" + path + ".item",
                "----item----\r\nversion: 1\r\nid: " + id + "\r\ndatabase: master\r\npath: " + path + "\r\nparent: " + parent +
                "\r\nname: " + name + "\r\nmaster: {00000000-0000-0000-0000-000000000000}\r\ntemplate: " + template +
                "\r\ntemplatekey: " + templateKey + "\r\n\r\n" + string.Concat(fields) +
                "----version----\r\nlanguage: en\r\nversion: 1\r\nrevision: 5c8d0b9e-0d1d-4b1b-9f3c-0a5d7e6b1c2d\r\n\r\n");
            return path.Substring(1);
        }

        private static string Field(string id, string name, string value)
        {
            return "----field----\r\nfield: " + id + "\r\nname: " + name + "\r\nkey: " + name.ToLower() + "\r\ncontent-length: " + value.Length + "\r\n\r\n" + value + "\r\n";
        }

        private void Write(string relativePath, string content)
        {
            string path = Path.Combine(new[] { Folder }.Concat(relativePath.Split('/')).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
