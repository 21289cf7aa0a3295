using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.PropertyPages;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    public class PropertyPageTests
    {
        /// <summary>The .scproj as MSBuild evaluates it from disk for the configuration.</summary>
        internal static string Evaluate(string file, string property, string configuration = "Debug")
        {
            using (var collection = new ProjectCollection())
            {
                var project = collection.LoadProject(file, new Dictionary<string, string> { { "Configuration", configuration } }, null);
                return project.GetPropertyValue(property);
            }
        }

        internal static void Edit(Control control, string value)
        {
            var check = control as CheckBox;
            if (check != null)
                check.Checked = bool.Parse(value);
            else
                control.Text = value;
        }

        /// <summary>
        /// Each page: bound to the project's Debug configuration in the property-page frame, a field edited in its
        /// control, applied and the project saved: the .scproj holds the new value of the property the page edits.
        /// </summary>
        [Theory]
        [InlineData(typeof(SitecoreGeneralPropertyPage), "SitecoreDatabase", "web", "SitecoreDatabase")]
        [InlineData(typeof(SitecoreGeneralPropertyPage), "ManageRoles", "true", "ManageRoles")]
        [InlineData(typeof(CodeGenPropertyPage), "BaseNamespace", "Site.Models", "BaseNamespace")]
        [InlineData(typeof(SitecoreBuildPropertyPage), "SitecoreAccessGuid", "3f2a9a0e-1b2c-4d5e-8f90-a1b2c3d4e5f6", "SitecoreAccessGuid")]
        [InlineData(typeof(SitecoreBuildPropertyPage), "DisableFileDeployment", "true", "DisableFileDeployment")]
        [InlineData(typeof(SitecorePackagingPropertyPage), "PackageAuthor", "Ann Author", "PackageAuthor")]
        [InlineData(typeof(AzureDeployPropertyPage), "PackageName", "Site", "WebDeployPackageName")]
        [InlineData(typeof(NuGetPackagePropertyPage), "Title", "Site items", "NuGetTitle")]
        [InlineData(typeof(EnvironmentValidatorPropertyPage), "AssembliesToExcludeFromValidation", "Site.Web.dll", "AssembliesExcludedFromValidation")]
        public void PageWritesItsPropertyToTheProjectFile(Type pageType, string field, string value, string property)
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver((SettingsPage)Activator.CreateInstance(pageType), host))
            {
                Edit(driver.Find<Control>(field), value);
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                Assert.Equal(value, Evaluate(host.FileName, property), StringComparer.OrdinalIgnoreCase);
                Assert.Empty(driver.Shown);
            }
        }
    
        /// <summary>
        /// Build page with "Edit user specific configuration" ticked: the values go to the Debug PropertyGroup of
        /// the project's .scproj.user (made from the package's default per-user file), not to the .scproj; the
        /// project is reloaded with it.
        /// </summary>
        [Fact]
        public void BuildPageWritesPerUserValuesToTheUserFile()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SitecoreBuildPropertyPage(), host))
            {
                driver.Find<CheckBox>("EditUserFile").Checked = true;
                Edit(PageDriver.All(driver.Control).OfType<TextBoxBase>().Single(c => c.Name == "SitecoreWebUrl"), "http://127.0.0.1:8080");
                Assert.Equal(0, driver.Apply());

                var user = XDocument.Load(host.FileName + ".user");
                XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
                var group = user.Root.Elements(ns + "PropertyGroup").SingleOrDefault(g => (string)g.Attribute("Condition") == " '$(Configuration)' == 'Debug' ");
                Assert.True(group != null, user.ToString());
                Assert.Equal("http://127.0.0.1:8080", (string)group.Element(ns + "SitecoreWebUrl"));
                Assert.Equal("", Evaluate(host.FileName, "SitecoreWebUrl"));
                Assert.Empty(driver.Shown);
            }
        }

        /// <summary>
        /// Invalid or empty values on the pages: an output path that is not relative gets the page's message and
        /// is put back to .\bin\&lt;configuration&gt;; a deploy folder without a Sitecore site gets the warning
        /// icon and tool tip; the project report page with no connector set up asks for it and stays disabled.
        /// </summary>
        [Fact]
        public void InvalidOrEmptyFieldsGetTheirMessages()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SitecoreBuildPropertyPage(), host))
            {
                var output = driver.Find<TextBoxBase>("OutputPath");
                output.Text = "bin";
                Assert.Contains(driver.Shown, text => text.Contains(Resources.OutputPathMustBeRelative));
                Assert.StartsWith(@".\bin\", output.Text);

                var folder = PageDriver.All(driver.Control).OfType<SollaRo.SitecoreProject.VSIP.Controls.SitecoreDeployFolderControl>().Single();
                var box = PageDriver.All(folder).OfType<TextBoxBase>().Single();
                box.Text = host.Folder;
                typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                var icon = PageDriver.All(folder).Single(c => c.Name == "DeployFolderIcon");
                for (int i = 0; i < 100 && !icon.Visible; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                Assert.True(icon.Visible);
                var tip = (ToolTip)typeof(SollaRo.SitecoreProject.VSIP.Controls.SitecoreDeployFolderControl).GetField("_toolTipTextbox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(folder);
                Assert.Equal(Resources.WarningSitecoreDirectory, tip.GetToolTip(box));
            }
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new ProjectReportPropertyPage(), host))
            {
                Assert.Equal(new[] { Resources.SollaRoTitle + " " + Resources.SelectConnectorConfig }, driver.Shown.Select(t => t.Substring(0, Resources.SollaRoTitle.Length) + " " + (t.Contains(Resources.SelectConnectorConfig) ? Resources.SelectConnectorConfig : t)));
                Assert.False(driver.Control.Enabled);
            }
        }
    
        /// <summary>
        /// Deploy page: ticking a known post-deploy action and giving it a parameter writes a PostDeployAction item
        /// of the edited configuration with its Parameter and Order.
        /// </summary>
        [Fact]
        public void DeployPageWritesPostDeployActions()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new DeployPropertyPage(), host))
            {
                var step = driver.Find<ListView>("PostStepList").Items[0];
                step.Checked = true;
                step.Selected = true;
                driver.Find<TextBoxBase>("Parameter").Text = "/sitecore/content";
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                using (var collection = new ProjectCollection())
                {
                    var debug = collection.LoadProject(host.FileName, new Dictionary<string, string> { { "Configuration", "Debug" } }, null);
                    var action = Assert.Single(debug.GetItems("PostDeployAction"));
                    Assert.Contains("TriggerSaveEventsForPublishedItems", action.EvaluatedInclude);
                    Assert.Equal("/sitecore/content", action.GetMetadataValue("Parameter"));
                    Assert.Equal("0", action.GetMetadataValue("Order"));
                    var release = collection.LoadProject(host.FileName, new Dictionary<string, string> { { "Configuration", "Release" } }, null);
                    Assert.Empty(release.GetItems("PostDeployAction"));
                }
            }
        }

        /// <summary>
        /// Multi-project page: ticking another TDS project of the solution under Package Bundling writes a
        /// BundledProject item with its ProjectId and a non-output ProjectReference to it, and the shell's build
        /// manager then has the project depend on it.
        /// </summary>
        [Fact]
        public void MultiProjectPageBundlesAnotherProject()
        {
            using (var bundled = new ScprojHost())
            {
                bundled.Node.ProjectIDGuid = Guid.NewGuid();
                using (var host = new ScprojHost())
                {
                    ScprojHost.Services.Solution.AddProject(bundled.Node);
                    ScprojHost.Dte.Child("Solution").Handlers["FullName"] = args => ScprojHost.Services.Solution.FullName;
                    using (var driver = new PageDriver(new MultiProjectPropertyPage(), host))
                    {
                        driver.Find<CheckedListBox>("BundledProjects").SetItemChecked(0, true);
                        Assert.Equal(0, driver.Apply());
                        host.Node.Save(null, 1, 0);

                        using (var collection = new ProjectCollection())
                        {
                            var project = collection.LoadProject(host.FileName);
                            var item = Assert.Single(project.GetItems("BundledProject"));
                            Assert.Equal(bundled.Node.ProjectIDGuid.ToString("B"), item.GetMetadataValue("ProjectId"));
                            Assert.EndsWith("test.scproj", item.EvaluatedInclude);
                            var reference = Assert.Single(project.GetItems("ProjectReference"));
                            Assert.Equal(item.EvaluatedInclude, reference.EvaluatedInclude);
                            Assert.Equal("false", reference.GetMetadataValue("ReferenceOutputAssembly"));
                        }
                        var count = new uint[1];
                        var manager = (Microsoft.VisualStudio.Shell.Interop.IVsSolutionBuildManager2)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolutionBuildManager));
                        var dependencies = new Microsoft.VisualStudio.Shell.Interop.IVsHierarchy[1];
                        Assert.Equal(0, manager.GetProjectDependencies(host.Node, 1, dependencies, count));
                        Assert.Equal(1u, count[0]);
                        Assert.Same(bundled.Node, dependencies[0]);
                        Assert.Empty(driver.Shown);
                    }
                }
            }
        }

        /// <summary>
        /// Validations page: the validators are found by a file pattern kept in the task library's hidden string
        /// table, which reads empty here; the page reports that it cannot read the project's properties.
        /// </summary>
        [Fact]
        public void ValidationsPageStopsAtTheHiddenValidatorPattern()
        {
            using (var host = new ScprojHost())
            {
                var error = Assert.Throws<ApplicationException>(() => new PageDriver(new ValidationsPropertyPage(), host).Dispose());
                Assert.StartsWith("There was an error getting the properties for the project.", error.Message);
            }
        }
    
        /// <summary>
        /// File Replacement page: a row of the grid (a folder, its source and target) becomes a Replacement item of
        /// the edited configuration (a folder's paths ending in \), marked relative when its source is.
        /// </summary>
        [Fact]
        public void ReplacementPageWritesReplacementItems()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SitecoreConfigurationReplacementPropertyPage(), host))
            {
                var grid = driver.Find<DataGridView>("Items");
                var row = grid.Rows[grid.Rows.Add()];
                row.Cells[1].Value = @".\Files\App_Config";
                row.Cells[2].Value = "App_Config";
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                using (var collection = new ProjectCollection())
                {
                    var debug = collection.LoadProject(host.FileName, new Dictionary<string, string> { { "Configuration", "Debug" } }, null);
                    var replacement = Assert.Single(debug.GetItems("Replacement"));
                    Assert.Equal(@".\Files\App_Config\", replacement.UnevaluatedInclude);
                    Assert.Equal(@"App_Config\", replacement.GetMetadataValue("TargetPath"));
                    Assert.Equal("True", replacement.GetMetadataValue("IsFolder"));
                    Assert.Equal("True", replacement.GetMetadataValue("IsRelative"));
                    Assert.Empty(collection.LoadProject(host.FileName, new Dictionary<string, string> { { "Configuration", "Release" } }, null).GetItems("Replacement"));
                }
            }
        }
    }
}
