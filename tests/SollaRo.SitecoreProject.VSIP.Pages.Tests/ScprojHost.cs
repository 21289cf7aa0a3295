using System;
using System.IO;
using System.Linq;
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    /// <summary>
    /// A .scproj of the test's own in a temp folder, loaded as Visual Studio's project factory loads it:
    /// a SitecoreProjectNode of the package over MSBuild's model of the file.
    /// </summary>
    public sealed class ScprojHost : IDisposable
    {
        public const string DefaultProperties =
            "    <SitecoreDatabase>master</SitecoreDatabase>\n" +
            "    <AssemblyStatus>Include</AssemblyStatus>\n";

        static ScprojHost()
        {
            // Mono keeps the registry in files: use a fresh one, before anything reads the registry.
            var registry = Path.Combine(Path.GetTempPath(), "vsip-pages-registry");
            if (Directory.Exists(registry))
                Directory.Delete(registry, true);
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            // Microsoft.Build finds its tool set through MSBUILD_EXE_PATH; under Mono that is xbuild's.
            if (Environment.GetEnvironmentVariable("MSBUILD_EXE_PATH") == null)
                Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", "/usr/lib/mono/xbuild/14.0/bin/xbuild.exe");
            // The IDE's automation object, which the package takes from the shell once and keeps.
            Dte = new DteHost(typeof(EnvDTE80.DTE2));
            // its Output window: what the package writes there is in Dte.Calls (OutputWindowPane.OutputString)
            Dte.Child("Windows").Child("Item").Handlers["Object"] = args => new DteHost(typeof(EnvDTE.OutputWindow), Dte.Calls).As<EnvDTE.OutputWindow>();
            typeof(SollaRo.SitecoreProject.VSIP.Utils.ExtensibilitySupport).GetField("_dte2", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, Dte.As<EnvDTE80.DTE2>());
            // The IDE's services, sited as the IDE does for its first package; files are watched by the test's service.
            FileChanges = new FileChangeService();
            Services = new VisualStudioHost.HostServices(Path.Combine(registry, "Test.sln"));
            Services.Add(typeof(Microsoft.VisualStudio.Shell.Interop.SVsFileChangeEx), FileChanges);
            Services.Add(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolutionBuildManager), new VisualStudioHost.SolutionBuildManager(Services.Solution));
            Selection = new VisualStudioHost.MonitorSelection();
            Services.Add(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection), Selection);
            Services.Add(typeof(Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection), Selection);
            Services.Site();
            // its debugger, in design mode
            typeof(SollaRo.SitecoreProject.VSIP.Utils.ExtensibilitySupport).GetField("_debuggerService", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, new DteHost(typeof(Microsoft.VisualStudio.Shell.Interop.IVsDebugger), Dte.Calls).As<Microsoft.VisualStudio.Shell.Interop.IVsDebugger>());
            // the package's solution menu commands, as its Initialize registers them (its licence check stops it here)
            foreach (var field in typeof(SitecoreProjectPackage).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Where(f => f.FieldType == typeof(System.ComponentModel.Design.MenuCommand)))
                field.SetValue(null, new System.ComponentModel.Design.MenuCommand((s, e) => { }, new System.ComponentModel.Design.CommandID(GuidList.guidSitecoreProjectCmdSet3, 0)));
            UseTestSettings();
        }

        public ScprojHost(string properties = DefaultProperties, string items = "", params string[] files)
        {
            Folder = Path.Combine(Path.GetTempPath(), "vsip-pages-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            for (int i = 0; i + 1 < files.Length; i += 2)
            {
                var path = Path.Combine(Folder, files[i].Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, files[i + 1]);
            }
            // lower case: the build page saves the per-user file under the lower-cased path, as on Windows
            FileName = Path.Combine(Folder, "test.scproj");
            File.WriteAllText(FileName,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Project ToolsVersion=\"4.0\" DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n" +
                "  <PropertyGroup>\n" +
                "    <Configuration Condition=\" '$(Configuration)' == '' \">Debug</Configuration>\n" +
                "    <ProjectGuid>{6C1C2B34-51F0-4E55-9F0B-5B7D0E3B8A11}</ProjectGuid>\n" +
                properties +
                "  </PropertyGroup>\n" +
                "  <PropertyGroup Condition=\" '$(Configuration)' == 'Debug' \">\n" +
                "    <OutputPath>bin\\Debug\\</OutputPath>\n" +
                "  </PropertyGroup>\n" +
                "  <PropertyGroup Condition=\" '$(Configuration)' == 'Release' \">\n" +
                "    <OutputPath>bin\\Release\\</OutputPath>\n" +
                "  </PropertyGroup>\n" +
                "  <ItemGroup>\n" + items + "  </ItemGroup>\n" +
                "</Project>\n");
            Package = new SitecoreProjectPackage();
            Node = new SitecoreProjectNode(Package);
            Node.SetSite(Services);
            Node.InitFileChangeListener();
            Node.BuildEngine = new ProjectCollection();
            Node.Package = Package;
            var guid = Guid.Empty;
            int canceled;
            Node.Load(FileName, Folder, "Test", 0, ref guid, out canceled);
            Services.Solution.Close();
            Services.Solution.AddProject(Node);
            // The shell tells the project its configuration is active once the solution has it loaded.
            Node.GlobalSolutionEvents.OnActiveProjectCfgChange(Node);
        }

        /// <summary>
        /// Gives the package the IDE's services as its site would (Package.SetSite itself needs WPF, and goes on to
        /// the package's Initialize, which stops at the licence check).
        /// </summary>
        public void SitePackage()
        {
            typeof(Microsoft.VisualStudio.Shell.Package).GetField("_provider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Package, new Microsoft.VisualStudio.Shell.ServiceProvider(Services));
        }

        /// <summary>The user settings the tests run with (in memory only): no first-run prompts, caches loaded at once.</summary>
        public static void UseTestSettings()
        {
            UserSettings.Default.UpgradeSettings = false;
            UserSettings.Default.DisableTelemetryPopup = true;
            UserSettings.Default.BackgroundCacheLoading = false;
            UserSettings.Default.AutoSyncEnabled = false;
        }

        /// <summary>An item file in the .item format (one shared field, one version with a Title).</summary>
        public static string ItemFile(string id, string path, string parent, string title)
        {
            return "----item----\nversion: 1\nid: {" + id + "}\ndatabase: master\npath: " + path + "\nparent: {" + parent + "}\nname: " + path.Substring(path.LastIndexOf('/') + 1) +
                "\nmaster: {00000000-0000-0000-0000-000000000000}\ntemplate: {76036F5E-CBCE-46D1-AF0A-4143F9B557AA}\ntemplatekey: Sample Item\n\n" +
                "----field----\nfield: {BA3F86A2-4A1C-4D78-B63D-91C2779C1B5E}\nname: __Sortorder\nkey: __sortorder\ncontent-length: 3\n\n100\n" +
                "----version----\nlanguage: en\nversion: 1\nrevision: 5c8b6a0e-2b5d-4b5f-9b2a-8c1e5f0b7a11\n\n" +
                "----field----\nfield: {75577384-3C97-45DA-A847-81B00500E250}\nname: Title\nkey: title\ncontent-length: " + title.Length + "\n\n" + title + "\n";
        }

        public static DteHost Dte { get; private set; }

        public string Folder { get; private set; }
        public string FileName { get; private set; }
        public SitecoreProjectPackage Package { get; private set; }
        public SitecoreProjectNode Node { get; private set; }
        public static FileChangeService FileChanges { get; private set; }
        public static VisualStudioHost.MonitorSelection Selection { get; private set; }
        public static VisualStudioHost.HostServices Services { get; private set; }

        public void Dispose()
        {
            // Close leaves the project's handler on the user settings where it cannot reach the shell's tool windows.
            Node.Close();
            UserSettings.Default.PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)Delegate.CreateDelegate(typeof(System.ComponentModel.PropertyChangedEventHandler), Node, "UserSettings_PropertyChanged");
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
