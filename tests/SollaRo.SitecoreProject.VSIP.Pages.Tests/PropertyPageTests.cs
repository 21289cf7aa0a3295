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
        /// General page: the deploy-items-changed-after option switched on with the relative-days choice selected
        /// writes the date that many days back, as MSBuild evaluates it.
        /// </summary>
        [Fact]
        public void GeneralPageWritesRelativeDaysAsADate()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SitecoreGeneralPropertyPage(), host))
            {
                driver.Find<RadioButton>("ItemsChangedAfterRelativeDate").Checked = true;
                driver.Find<NumericUpDown>("IncludeItemsChangedAfterDays").Value = 7;
                driver.Find<CheckBox>("EnableDeployItemsChangedAfter").Checked = true;
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                Assert.Equal(DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd"), Evaluate(host.FileName, "IncludeItemsChangedAfter"));
            }
        }
    
        /// <summary>
        /// A page left and opened again (the frame deactivates it and activates the same page object): it shows
        /// its control again.
        /// </summary>
        [Theory]
        [InlineData(typeof(SitecoreGeneralPropertyPage))]
        [InlineData(typeof(SitecoreBuildPropertyPage))]
        public void PageActivatedAgainAfterDeactivateShowsItsControl(Type pageType)
        {
            using (var host = new ScprojHost())
            {
                var page = (SettingsPage)Activator.CreateInstance(pageType);
                new PageDriver(page, host).Dispose();
                using (var driver = new PageDriver(page, host))
                {
                    Assert.False(driver.Control.IsDisposed);
                    Assert.Empty(driver.Shown);
                }
            }
        }

        /// <summary>
        /// Code Generation page bound again while open (as the frame does when the configuration changes): the
        /// fields for code generation are listed once.
        /// </summary>
        [Fact]
        public void CodeGenPageBoundAgainListsEachFieldOnce()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <FieldsForCodeGen>Title,Text</FieldsForCodeGen>\n"))
            using (var driver = new PageDriver(new CodeGenPropertyPage(), host))
            {
                driver.Page.SetObjects(1, new object[] { host.Node.ConfigProvider.GetProjectConfiguration("Release") });

                Assert.Equal(new[] { "Text", "Title" }, driver.Find<ListBox>("CodeGenFields").Items.Cast<string>());
            }
        }

        /// <summary>
        /// Environment Validation page: a configuration with a deploy folder and a Sitecore URL whose
        /// InstallPackageIfMissing is false is listed as not installing missing packages.
        /// </summary>
        [Fact]
        public void EnvironmentValidatorPageListsInstallPackageIfMissingFalseAsUnchecked()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <SitecoreDeployFolder>.\\deploy</SitecoreDeployFolder>\n" +
                "    <SitecoreWebUrl>http://127.0.0.1:8080</SitecoreWebUrl>\n    <InstallPackageIfMissing>false</InstallPackageIfMissing>\n"))
            using (var driver = new PageDriver(new EnvironmentValidatorPropertyPage(), host))
            {
                var configurations = driver.Find<CheckedListBox>("InstallPackageConfigurations");
                Assert.Equal(new[] { "Debug", "Release" }, configurations.Items.Cast<string>().OrderBy(c => c));
                Assert.Empty(configurations.CheckedItems);
            }
        }

        /// <summary>
        /// Environment Validation page: InstallPackageIfMissing set in the group with no condition, Debug checked and
        /// Release not (or, without a deploy folder, not listed), saved: Debug reads true, Release false.
        /// </summary>
        [Theory]
        [InlineData("false", " Condition=\" '$(Configuration)' == 'Debug' \"")]
        [InlineData("true", "")]
        public void EnvironmentValidatorPageSetsInstallPackageIfMissingForTheCheckedConfigurationOnly(string shared, string deployFolderCondition)
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <SitecoreDeployFolder" + deployFolderCondition + ">.\\deploy</SitecoreDeployFolder>\n" +
                "    <SitecoreWebUrl>http://127.0.0.1:8080</SitecoreWebUrl>\n    <InstallPackageIfMissing>" + shared + "</InstallPackageIfMissing>\n"))
            using (var driver = new PageDriver(new EnvironmentValidatorPropertyPage(), host))
            {
                driver.Find<CheckBox>("EnablePackageValidation").Checked = true;
                var configurations = driver.Find<CheckedListBox>("InstallPackageConfigurations");
                for (int i = 0; i < configurations.Items.Count; i++)
                    configurations.SetItemChecked(i, (string)configurations.Items[i] == "Debug");
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                Assert.Equal("true", Evaluate(host.FileName, "InstallPackageIfMissing"));
                Assert.Equal("false", Evaluate(host.FileName, "InstallPackageIfMissing", "Release"));
            }
        }

        /// <summary>
        /// Environment Validation page: a package added to a list whose package path is written with a property
        /// reference, and the project saved: the path is kept as written, next to the added one.
        /// </summary>
        [Fact]
        public void EnvironmentValidatorPageKeepsAPropertyReferenceInAPackagePath()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <PackageFolder>Packages</PackageFolder>\n",
                "    <SitecorePackage Include=\"$(PackageFolder)\\Site.zip\" />\n"))
            using (var driver = new PageDriver(new EnvironmentValidatorPropertyPage(), host))
            {
                driver.Find<TextBoxBase>("PackagePath").Text = @"Packages\Other.zip";
                driver.Find<Button>("AddToList").PerformClick();
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                Assert.Equal(new[] { @"$(PackageFolder)\Site.zip", @"Packages\Other.zip" },
                    XDocument.Load(host.FileName).Descendants().Where(e => e.Name.LocalName == "SitecorePackage").Select(e => (string)e.Attribute("Include")));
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

        /// <summary>Build page: a Sitecore web URL whose scheme is typed in capitals is written as typed.</summary>
        [Fact]
        public void BuildPageKeepsUrlWithSchemeInCapitals()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SitecoreBuildPropertyPage(), host))
            {
                Edit(PageDriver.All(driver.Control).OfType<TextBoxBase>().Single(c => c.Name == "SitecoreWebUrl"), "HTTPS://cm.local");
                Assert.Equal(0, driver.Apply());
                host.Node.Save(null, 1, 0);

                Assert.Equal("HTTPS://cm.local", Evaluate(host.FileName, "SitecoreWebUrl"));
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
        /// Deploy page: when the project can't be read as the page opens (a file it imports is away for the moment),
        /// the page reports it instead of showing no post-deploy actions, so applying the page afterwards can't
        /// remove the project's own.
        /// </summary>
        [Fact]
        public void DeployPageReadErrorKeepsPostDeployActions()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties,
                "    <PostDeployAction Include=\"Site.Steps.Warmup, Site\" Condition=\" '$(Configuration)' == 'Debug' \" />\n",
                "shared.targets", "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\" />\n"))
            {
                var shared = Path.Combine(host.Folder, "shared.targets");
                host.Node.BuildProject.Xml.AddImport("shared.targets");
                File.Move(shared, shared + ".away");
                PageDriver driver = null;
                var refused = Record.Exception(() => driver = new PageDriver(new DeployPropertyPage(), host));
                File.Move(shared + ".away", shared);
                if (driver != null)
                {
                    // the page opened: the user ticks a step and applies
                    using (driver)
                    {
                        driver.Find<ListView>("PostStepList").Items[0].Checked = true;
                        Assert.Equal(0, driver.Apply());
                    }
                }
                host.Node.Save(null, 1, 0);

                using (var collection = new ProjectCollection())
                {
                    var debug = collection.LoadProject(host.FileName, new Dictionary<string, string> { { "Configuration", "Debug" } }, null);
                    Assert.Equal("Site.Steps.Warmup, Site", Assert.Single(debug.GetItems("PostDeployAction")).EvaluatedInclude);
                }
                Assert.NotNull(refused);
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
        /// Build page of a project that does not install the connector: the connector timeout can't be edited, as the
        /// access guid can't.
        /// </summary>
        [Fact]
        public void BuildPageDisablesTheConnectorTimeoutWithoutTheConnector()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new SitecoreBuildPropertyPage(), host))
            {
                Assert.False(driver.Find<CheckBox>("InstallSitecoreConnector").Checked);
                Assert.False(driver.Find<Control>("SitecoreAccessGuid").Enabled);
                Assert.False(driver.Find<Control>("ConnectorTimeoutSeconds").Enabled);
            }
        }

        /// <summary>Chooses the file in the open-file dialog (Mono's own dialog form) and presses Open.</summary>
        internal static Func<Form, bool> ChooseFile(string path)
        {
            return form =>
            {
                var name = PageDriver.All(form).OfType<ComboBox>().Where(c => c.DropDownStyle != ComboBoxStyle.DropDownList && c.GetType() == typeof(ComboBox)).ToList();
                var open = PageDriver.All(form).OfType<Button>().Where(b => b.Text == "Open").ToList();
                if (name.Count != 1 || open.Count != 1)
                    return false;
                name[0].Text = path;
                form.BeginInvoke((Action)(() => open[0].PerformClick()));
                return true;
            };
        }

        /// <summary>
        /// Environment Validation page: a package browsed to in a folder whose names hold a plus sign is kept under its
        /// own project-relative path.
        /// </summary>
        [Fact]
        public void EnvironmentValidationPageKeepsAPlusInABrowsedPackagePath()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties, "", @"Packages+Old\Site+1.zip", "zip"))
            using (var driver = new PageDriver(new EnvironmentValidatorPropertyPage(), host))
            {
                var package = Path.Combine(host.Folder, "Packages+Old", "Site+1.zip");
                driver.Find<CheckBox>("EnablePackageValidation").Checked = true;
                driver.Find<TextBoxBase>("PackagePath").Text = package;
                driver.Handle = ChooseFile(package);
                driver.Find<Button>("BrowseForPackage").PerformClick();

                Assert.Equal(@".\Packages+Old\Site+1.zip", driver.Find<TextBoxBase>("PackagePath").Text);
            }
        }

        /// <summary>
        /// Environment Validation page: with package validation switched off, the package list can't be changed: Add
        /// and Remove are disabled, whatever is typed or selected.
        /// </summary>
        [Fact]
        public void EnvironmentValidationPageDisablesAddAndRemoveWithPackageValidationOff()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties, "    <SitecorePackage Include=\"Packages\\Site.zip\" />\n"))
            using (var driver = new PageDriver(new EnvironmentValidatorPropertyPage(), host))
            {
                var validation = driver.Find<CheckBox>("EnablePackageValidation");
                Assert.True(validation.Checked);
                driver.Find<ListBox>("SelectedPackages").SelectedIndex = 0;
                driver.Find<TextBoxBase>("PackagePath").Text = @"Packages\Other.zip";
                Assert.True(driver.Find<Button>("AddToList").Enabled);
                Assert.True(driver.Find<Button>("RemoveFromList").Enabled);

                validation.Checked = false;

                Assert.False(driver.Find<Button>("AddToList").Enabled);
                Assert.False(driver.Find<Button>("RemoveFromList").Enabled);
            }
        }

        /// <summary>
        /// Multi-project page: a code generation file added from a folder whose names hold a plus sign is kept under
        /// its own project-relative path.
        /// </summary>
        [Fact]
        public void MultiProjectPageKeepsAPlusInAnAddedCodeGenFilePath()
        {
            using (var host = new ScprojHost())
            using (var driver = new PageDriver(new MultiProjectPropertyPage(), host))
            {
                Directory.CreateDirectory(Path.Combine(host.Folder, "Code+Gen"));
                driver.Handle = ChooseFile(Path.Combine(host.Folder, "Code+Gen", "Site+1.bin"));
                driver.Find<Button>("AddCodeGenFile").PerformClick();

                Assert.Equal(new[] { @".\Code+Gen\Site+1.bin" }, driver.Find<ListBox>("CodeGenReferenceFiles").Items.Cast<string>());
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

        /// <summary>
        /// File Replacement page for Debug and Release together, each holding the same Replacement item: a changed
        /// target, applied, leaves each configuration that one item with the new target.
        /// </summary>
        [Fact]
        public void ReplacementPageAppliesToEachOfTwoConfigurations()
        {
            using (var host = new ScprojHost())
            {
                foreach (var config in new[] { "Debug", "Release" })
                {
                    var group = host.Node.BuildProject.Xml.AddItemGroup();
                    group.Condition = " '$(Configuration)' == '" + config + "' ";
                    var item = group.AddItem("Replacement", @".\Files\App_Config\");
                    item.AddMetadata("TargetPath", @"App_Config\");
                    item.AddMetadata("IsFolder", "True");
                }
                using (var driver = new PageDriver(new SitecoreConfigurationReplacementPropertyPage(), host, "Debug", "Release"))
                {
                    var grid = driver.Find<DataGridView>("Items");
                    grid.Rows[0].Cells[2].Value = @"Config\";
                    Assert.Equal(0, driver.Apply());
                    host.Node.Save(null, 1, 0);
                }

                using (var collection = new ProjectCollection())
                {
                    foreach (var config in new[] { "Debug", "Release" })
                    {
                        var project = collection.LoadProject(host.FileName, new Dictionary<string, string> { { "Configuration", config } }, null);
                        Assert.Equal(@"Config\", Assert.Single(project.GetItems("Replacement")).GetMetadataValue("TargetPath"));
                        collection.UnloadProject(project);
                    }
                }
            }
        }
    }
}
