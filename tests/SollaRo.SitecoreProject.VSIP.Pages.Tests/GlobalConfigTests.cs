using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    public class GlobalConfigTests
    {
        /// <summary>
        /// "Add global config file" / "Add global user config file" of a solution holding the project: the
        /// package writes TdsGlobal.config (.user) beside the solution with one PropertyGroup per configuration
        /// of the solution's TDS projects, adds it to the ".tds" solution folder and opens it; with the file there,
        /// the command only opens it and its menu entry is disabled.
        /// </summary>
        [Theory]
        [InlineData(false, "TdsGlobal.config")]
        [InlineData(true, "TdsGlobal.config.user")]
        public void GlobalConfigFileHasAGroupPerConfiguration(bool user, string fileName)
        {
            using (var host = new ScprojHost())
            {
                var solution = ScprojHost.Dte.Child("Solution");
                solution.Handlers["FullName"] = args => Path.Combine(host.Folder, "Site.sln");
                solution.Child("Projects").Handlers["GetEnumerator"] = args => new List<object> { host.Node.GetAutomationObject() }.GetEnumerator();
                var command = user ? SitecoreProjectPackage.AddGlobalUserConfigFileMenuCommand : SitecoreProjectPackage.AddGlobalConfigFileMenuCommand;
                command.Enabled = true;
                ScprojHost.Dte.Calls.Clear();

                if (user)
                    host.Package.AddGlobalUserConfigFile(null, EventArgs.Empty);
                else
                    host.Package.AddGlobalConfigFile(null, EventArgs.Empty);

                var file = Path.Combine(host.Folder, fileName);
                XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
                Assert.Equal(new[] { " '$(Configuration)' == 'Debug' ", " '$(Configuration)' == 'Release' " },
                    XDocument.Load(file).Root.Elements(ns + "PropertyGroup").Select(g => (string)g.Attribute("Condition")));
                Assert.False(command.Enabled);
                Assert.Contains("Solution2.AddSolutionFolder(.tds)", ScprojHost.Dte.Calls);
                Assert.Contains("ProjectItems.AddFromFile(" + file + ")", ScprojHost.Dte.Calls);
                Assert.Contains(ScprojHost.Dte.Calls, c => c.EndsWith(".ExecuteCommand(File.OpenFile, \"" + file + "\")"));

                ScprojHost.Dte.Calls.Clear();
                File.WriteAllText(file, "kept");
                if (user)
                    host.Package.AddGlobalUserConfigFile(null, EventArgs.Empty);
                else
                    host.Package.AddGlobalConfigFile(null, EventArgs.Empty);
                Assert.Equal("kept", File.ReadAllText(file));
                Assert.DoesNotContain(ScprojHost.Dte.Calls, c => c.StartsWith("ProjectItems.AddFromFile"));
                Assert.Contains(ScprojHost.Dte.Calls, c => c.EndsWith(".ExecuteCommand(File.OpenFile, \"" + file + "\")"));
            }
        }

        /// <summary>
        /// "View per-user file" on the project selected in Solution Explorer: the package makes the project's
        /// .scproj.user from its default per-user file when there is none, and opens it; an existing one is kept.
        /// </summary>
        [Fact]
        public void ViewPerUserFileMakesAndOpensTheUserFile()
        {
            using (var host = new ScprojHost())
            {
                host.SitePackage();
                ScprojHost.Selection.Select(host.Node, Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT);
                var view = typeof(SitecoreProjectPackage).GetMethod("ViewPerUserFileCallback", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                string template;
                using (var reader = new StreamReader(typeof(SitecoreProjectPackage).Assembly.GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Default.scproj.user")))
                    template = reader.ReadToEnd();
                try
                {
                    var file = host.FileName + ".user";
                    Assert.False(File.Exists(file));
                    ScprojHost.Dte.Calls.Clear();
                    view.Invoke(host.Package, new object[] { null, EventArgs.Empty });

                    Assert.Equal(template, File.ReadAllText(file));
                    var open = Assert.Single(ScprojHost.Dte.Calls, c => c.Contains(".ExecuteCommand(File.OpenFile, "));
                    Assert.EndsWith("test.scproj.user\")", open);

                    File.WriteAllText(file, "kept");
                    view.Invoke(host.Package, new object[] { null, EventArgs.Empty });
                    Assert.Equal("kept", File.ReadAllText(file));
                    Assert.Equal(2, ScprojHost.Dte.Calls.Count(c => c.Contains(".ExecuteCommand(File.OpenFile, ")));
                }
                finally
                {
                    ScprojHost.Selection.Select(null, 0);
                }
            }
        }
    }
}
