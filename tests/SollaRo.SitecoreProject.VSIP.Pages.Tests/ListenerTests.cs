using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreProject.VSIP.Automation.Listeners;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Telemetry;
using SollaRo.SitecoreProject.VSIP.Utils;
using Xunit;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    public class ListenerTests
    {
        private const string ContentId = "0DE95AE4-41AB-4D01-9EB0-67441B7C2450";

        private static ScprojHost ItemProject(string properties = ScprojHost.DefaultProperties, string items = "")
        {
            return new ScprojHost(properties,
                "    <SitecoreItem Include=\"sitecore\\content.item\" />\n    <SitecoreItem Include=\"sitecore\\content\\Home.item\" />\n" + items,
                @"sitecore\content.item", ScprojHost.ItemFile(ContentId, "/sitecore/content", "11111111-1111-1111-1111-111111111111", "Content"),
                @"sitecore\content\Home.item", ScprojHost.ItemFile("110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9", "/sitecore/content/Home", ContentId, "Home"));
        }

        /// <summary>
        /// ItemFileChangeListener: each item node of the loaded project is watched (its path in lower case) through
        /// the shell's file change service; a change the service reports is passed on to the subscribers with the
        /// file; a node can be ignored while the project writes it, and unwatched.
        /// </summary>
        [Fact]
        public void ItemFilesAreWatchedThroughTheFileChangeService()
        {
            using (var host = ItemProject())
            {
                var home = Path.Combine(host.Folder, "sitecore", "content", "Home.item").ToLower();
                Assert.Equal(new[] { Path.Combine(host.Folder, "sitecore", "content.item").ToLower(), home },
                    ScprojHost.FileChanges.Advised.Values.Select(a => a.Key).Where(f => f.StartsWith(host.Folder)).OrderBy(f => f));

                var reported = new List<string>();
                host.Node.Listener.FilesChangedEvent += (s, e) => reported.AddRange(e.Files);
                ScprojHost.FileChanges.Change(home);
                Assert.Equal(new[] { home }, reported);

                var node = (SitecoreItemNode)host.Node.FindChild(Path.Combine(host.Folder, "sitecore", "content", "Home.item"));
                host.Node.Listener.IgnoreChanges(node, true);
                Assert.Equal(new[] { home }, ScprojHost.FileChanges.Ignored);
                host.Node.Listener.IgnoreChanges(node, false);
                host.Node.Listener.UnObserveFileChange(node);
                Assert.DoesNotContain(home, ScprojHost.FileChanges.Advised.Values.Select(a => a.Key));
                Assert.Empty(ScprojHost.FileChanges.Ignored);
            }
        }

        /// <summary>
        /// Renaming an item node to the name of a sibling item, or to the file name of an aliased sibling (its caption
        /// is its Sitecore name), is refused: the sibling's file stays and the node stays watched.
        /// </summary>
        [Fact]
        public void RenamingAnItemToTheNameOfASiblingIsRefused()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties,
                "    <SitecoreItem Include=\"sitecore\\content.item\" />\n    <SitecoreItem Include=\"sitecore\\content\\Home.item\" />\n    <SitecoreItem Include=\"sitecore\\content\\About.item\" />\n" +
                "    <SitecoreItem Include=\"sitecore\\content\\News.item\">\n      <SitecoreName>Latest News</SitecoreName>\n    </SitecoreItem>\n",
                @"sitecore\content.item", ScprojHost.ItemFile(ContentId, "/sitecore/content", "11111111-1111-1111-1111-111111111111", "Content"),
                @"sitecore\content\Home.item", ScprojHost.ItemFile("110D559F-DEA5-42EA-9C1C-8A5DF7E70EF9", "/sitecore/content/Home", ContentId, "Home"),
                @"sitecore\content\About.item", ScprojHost.ItemFile("3C1F9D2A-6B4E-4F8A-9D0C-2E7B5A1F4C63", "/sitecore/content/About", ContentId, "About"),
                @"sitecore\content\News.item", ScprojHost.ItemFile("8E2D4B6A-1C3F-4A5B-9E7D-0F1A2B3C4D5E", "/sitecore/content/Latest News", ContentId, "News")))
            {
                var about = Path.Combine(host.Folder, "sitecore", "content", "About.item");
                var news = Path.Combine(host.Folder, "sitecore", "content", "News.item");
                var homePath = Path.Combine(host.Folder, "sitecore", "content", "Home.item");
                var home = (SitecoreItemNode)host.Node.FindChild(homePath);

                Assert.Throws<InvalidOperationException>(() => home.SetEditLabel("About"));
                Assert.Contains("/sitecore/content/About", File.ReadAllText(about));

                Assert.Equal("Latest News", ((SitecoreItemNode)host.Node.FindChild(news)).Caption);
                Assert.Throws<InvalidOperationException>(() => home.SetEditLabel("News"));
                Assert.Contains("/sitecore/content/Latest News", File.ReadAllText(news));
                Assert.Contains(homePath.ToLower(), ScprojHost.FileChanges.Advised.Values.Select(a => a.Key));
            }
        }

        /// <summary>
        /// GlobalUpdateSolutionEventListener: the shell's change of a project's active configuration is raised as
        /// ActiveConfigurationChanged, which the loaded project handles without a message.
        /// </summary>
        [Fact]
        public void ActiveConfigurationChangeIsRaised()
        {
            using (var host = new ScprojHost())
            using (var closer = new PageDriver.DialogCloser())
            {
                var raised = new List<object>();
                host.Node.GlobalSolutionEvents.ActiveConfigurationChanged += (s, e) => raised.Add(e);
                Assert.Equal(0, host.Node.GlobalSolutionEvents.OnActiveProjectCfgChange(host.Node));
                Application.DoEvents();

                Assert.Single(raised);
                Assert.Empty(closer.Shown);
            }
        }

        /// <summary>
        /// After a solution in a Git repository loads (SolutionListenerForSolutionLoad): .gitattributes without the
        /// rule for .item files is found wrong and gets it; the merge tool dialog is offered until it is configured,
        /// and "Configure" (GitMergeToolConfig) writes the item merge tool into the repository's config once.
        /// </summary>
        [Fact]
        public void GitRepositoryGetsItemRulesAndMergeTool()
        {
            var root = Path.Combine(Path.GetTempPath(), "vsip-pages-git-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, ".git"));
            Directory.CreateDirectory(Path.Combine(root, "src"));
            var solution = Path.Combine(root, "src", "Site.sln");
            File.WriteAllText(Path.Combine(root, ".gitattributes"), "* text=auto\n");
            SitecoreProjectPackage.TDSSolutionOptions.DontShowItemMergeConfig = false;
            UserSettings.Default.DisableGitWarnings = false;
            try
            {
                Assert.True(GitTools.IsGitProject(solution));
                Assert.False(GitTools.IsGitAttributesCorrect(solution));
                GitTools.UpdateGitAttributes(solution);
                Assert.True(GitTools.IsGitAttributesCorrect(solution));

                Assert.True(GitTools.ShowMergeToolConfigurationDialog(solution));
                using (var dialog = new GitMergeToolConfig(solution))
                {
                    dialog.Show();
                    PageDriver.All(dialog).OfType<Button>().Single(b => b.Text == "Configure").PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }
                PageDriver.All(new GitMergeToolConfig(solution)).OfType<Button>().Single(b => b.Text == "Configure").PerformClick();
                var config = File.ReadAllText(Path.Combine(root, ".git", "config"));
                Assert.Equal(1, config.Split(new[] { "[mergetool \"tdsitemmerge\"]" }, StringSplitOptions.None).Length - 1);
                Assert.Contains("MergeToolChooser.exe", config);
                Assert.False(GitTools.ShowMergeToolConfigurationDialog(solution));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// A solution in a Git worktree, whose .git is a file naming the worktree's folder in the repository: the
        /// rule for .item files goes into the worktree's .gitattributes, the merge tool into the repository's config.
        /// </summary>
        [Fact]
        public void GitWorktreeGetsItemRulesAndMergeTool()
        {
            var root = Path.Combine(Path.GetTempPath(), "vsip-pages-git-" + Guid.NewGuid().ToString("N"));
            var worktreeGit = Path.Combine(root, "repo", ".git", "worktrees", "wt");
            Directory.CreateDirectory(worktreeGit);
            File.WriteAllText(Path.Combine(worktreeGit, "commondir"), "../..\n");
            Directory.CreateDirectory(Path.Combine(root, "wt", "src"));
            File.WriteAllText(Path.Combine(root, "wt", ".git"), "gitdir: " + worktreeGit + "\n");
            var solution = Path.Combine(root, "wt", "src", "Site.sln");
            try
            {
                Assert.True(GitTools.IsGitProject(solution));
                GitTools.UpdateGitAttributes(solution);
                Assert.True(File.Exists(Path.Combine(root, "wt", ".gitattributes")));
                Assert.True(GitTools.IsGitAttributesCorrect(solution));
                GitMergeToolConfig.WriteMergeToolConfig(GitTools.GetGitFolder(solution), root);
                Assert.Contains("MergeToolChooser.exe", File.ReadAllText(Path.Combine(root, "repo", ".git", "config")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// SolutionListenerForSolutionLoad, when a solution holding a TDS project opens in a Git repository: the user
        /// is asked to correct .gitattributes (Yes: the rule for .item files is added and the user told so), then
        /// the merge tool dialog is shown ("Configure" writes the item merge tool into the repository's config).
        /// Once the projects have loaded, the user settings are reloaded (ContentFileSync as saved) and content-file
        /// autocopy starts for the project's source web project (which is not in this solution, so the autocopy
        /// listener stops there, telling so in the output window).
        /// </summary>
        [Fact]
        public void SolutionOpenInGitRepositorySetsUpItemRulesMergeToolAndAutocopy()
        {
            var root = Path.GetDirectoryName(ScprojHost.Services.Solution.FullName);
            Directory.CreateDirectory(Path.Combine(root, ".git"));
            File.WriteAllText(Path.Combine(root, ".gitattributes"), "* text=auto\n");
            SitecoreProjectPackage.TDSSolutionOptions.DontShowItemMergeConfig = false;
            UserSettings.Default.DisableGitWarnings = false;
            var saved = UserSettings.Default.ContentFileSync;
            UserSettings.Default.ContentFileSync = true;
            UserSettings.Default.Save();
            UserSettings.Default.ContentFileSync = false;
            try
            {
                using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <SourceWebProject>{5D0B1A3C-7E2F-4B8A-9C6D-1E2F3A4B5C6D}|web\\web.csproj</SourceWebProject>\n"))
                using (var closer = new PageDriver.DialogCloser(DialogResult.Yes, form =>
                {
                    if (!(form is GitMergeToolConfig))
                        return false;
                    var configure = PageDriver.All(form).OfType<Button>().Single(b => b.Text == "Configure");
                    form.BeginInvoke((Action)(() => configure.PerformClick()));
                    return true;
                }))
                {
                    ScprojHost.Dte.Child("Solution").Handlers["FullName"] = args => ScprojHost.Services.Solution.FullName;
                    ScprojHost.Dte.Calls.Clear();
                    var listener = new SolutionListenerForSolutionLoad(host.Package);

                    Assert.Equal(0, listener.OnAfterOpenSolution(null, 0));
                    Assert.True(GitTools.IsGitAttributesCorrect(ScprojHost.Services.Solution.FullName));
                    Assert.Equal(3, closer.Shown.Count);
                    Assert.Contains(Resources.GitIncorrectGitAttributes, closer.Shown[0]);
                    Assert.Contains(Resources.GitAttributeUpdated, closer.Shown[1]);
                    Assert.Contains("MergeToolChooser.exe", File.ReadAllText(Path.Combine(root, ".git", "config")));

                    var web = Path.Combine(root, "web", "web.csproj");
                    for (int i = 0; i < 100 && !ScprojHost.Dte.Calls.ToArray().Any(c => c.Contains("Start autocopy content changes for " + web)); i++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    Assert.True(UserSettings.Default.ContentFileSync);
                    Assert.Contains(ScprojHost.Dte.Calls.ToArray(), c => c.Contains("Start autocopy content changes for " + web));
                    System.Threading.Thread.Sleep(500);
                    Assert.DoesNotContain(ScprojHost.Dte.Calls.ToArray(), c => c.Contains(Resources.ErrorExecutingPostSolutionLoadTasks));
                }
            }
            finally
            {
                UserSettings.Default.ContentFileSync = saved;
                UserSettings.Default.Save();
                ScprojHost.UseTestSettings();
                Directory.Delete(Path.Combine(root, ".git"), true);
                File.Delete(Path.Combine(root, ".gitattributes"));
            }
        }

        private static List<EventIDs> Events()
        {
            var field = typeof(Event).Assembly.GetType("SollaRo.SitecoreProject.VSIP.Telemetry.EventManager").GetField("_events", BindingFlags.Static | BindingFlags.NonPublic);
            return ((List<Event>)field.GetValue(null)).Select(e => e.EventID).ToList();
        }

        /// <summary>
        /// Telemetry: FeatureManager scans a project for the features it uses (true flags, a database other than
        /// master, post-deploy actions) and SettingsManager raises an event when a user setting is switched on,
        /// once; each goes to EventManager.
        /// </summary>
        [Fact]
        public void FeaturesAndSettingsRaiseUsageEvents()
        {
            using (var host = new ScprojHost("    <SitecoreDatabase>web</SitecoreDatabase>\n    <EnableValidations>true</EnableValidations>\n    <GeneratePackage>false</GeneratePackage>\n",
                "    <PostDeployAction Include=\"Publish\" />\n"))
            {
                FeatureManager.Initialize();
                var before = Events().Count;
                FeatureManager.ScanForFeatures(host.Node.BuildProject);
                var scanned = Events().Skip(before).ToList();
                Assert.Contains(EventIDs.ValidatorsEnabled, scanned);
                Assert.Contains(EventIDs.SitecoreDatabaseOtherThanMaster, scanned);
                Assert.Contains(EventIDs.PostDeployEvents, scanned);
                Assert.DoesNotContain(EventIDs.PackageGenerationEnabled, scanned);
                Assert.DoesNotContain(EventIDs.ReportsEnabled, scanned);
            }

            SettingsManager.Initialize();
            UserSettings.Default.LightningSyncMode = false;
            var start = Events().Count;
            UserSettings.Default.LightningSyncMode = true;
            UserSettings.Default.LightningSyncMode = true;
            UserSettings.Default.LightningSyncMode = false;
            Assert.Equal(EventIDs.LightningSyncMode, Assert.Single(Events().Skip(start)));
        }
    
        private static EnvDTE.ProjectItem WebItem(string path, params EnvDTE.ProjectItem[] children)
        {
            var item = new DteHost(typeof(EnvDTE.ProjectItem), ScprojHost.Dte.Calls);
            item.Handlers["Name"] = args => Path.GetFileName(path);
            item.Handlers["FileNames"] = args => path;
            item.Child("ProjectItems").Handlers["GetEnumerator"] = args => children.GetEnumerator();
            item.Child("ContainingProject").Child("ConfigurationManager").Child("ActiveConfiguration").Handlers["ConfigurationName"] = args => "Debug";
            return item.As<EnvDTE.ProjectItem>();
        }

        /// <summary>
        /// AutoCopyChangedContentFileListener, for a changed content file of the source web project: a config file
        /// with a transform for the active configuration is written to the same place under the project's
        /// SitecoreDeployFolder transformed (ConfigTransformEngineWrapper); other files are copied there.
        /// (The listener's file watcher hands changes to these through WPF's dispatcher, which Mono has not;
        /// its constructor finds the web project through the shell's solution.)
        /// </summary>
        [Fact]
        public void ChangedContentFilesAreCopiedAndConfigsTransformed()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <SitecoreDeployFolder>.\\deploy</SitecoreDeployFolder>\n", "",
                @"web\web.csproj", "<Project />",
                @"web\Web.config", "<configuration><appSettings><add key=\"mode\" value=\"dev\" /></appSettings></configuration>",
                @"web\Web.Debug.config", "<configuration xmlns:xdt=\"http://schemas.microsoft.com/XML-Document-Transform\"><appSettings><add key=\"mode\" value=\"debug\" xdt:Transform=\"SetAttributes\" xdt:Locator=\"Match(key)\" /></appSettings></configuration>",
                @"web\Views\Home.cshtml", "<h1>Home</h1>"))
            {
                var web = Path.Combine(host.Folder, "web");
                var listener = (AutoCopyChangedContentFileListener)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(AutoCopyChangedContentFileListener));
                var fields = BindingFlags.Instance | BindingFlags.NonPublic;
                var webProject = new DteHost(typeof(EnvDTE.Project), ScprojHost.Dte.Calls);
                webProject.Handlers["FileName"] = args => Path.Combine(web, "web.csproj");
                typeof(AutoCopyChangedContentFileListener).GetField("_sitecoreProject", fields).SetValue(listener, host.Node);
                typeof(AutoCopyChangedContentFileListener).GetField("_knownContentFiles", fields).SetValue(listener, new HashSet<string>());
                typeof(AutoCopyChangedContentFileListener).GetField("_knownFolders", fields).SetValue(listener, new HashSet<string>());
                typeof(AutoCopyChangedContentFileListener).GetField("_watchedProjectInfo", fields).SetValue(listener, new ProjectInfo { Project = webProject.As<EnvDTE.Project>() });

                var config = WebItem(Path.Combine(web, "Web.config"), WebItem(Path.Combine(web, "Web.Debug.config")));
                typeof(AutoCopyChangedContentFileListener).GetMethod("UpdateConfigWithTransformableConfig", fields).Invoke(listener, new object[] { config });
                typeof(AutoCopyChangedContentFileListener).GetMethod("UpdateChangedFile", fields).Invoke(listener, new object[] { Path.Combine(web, "Views", "Home.cshtml") });

                var deploy = Path.Combine(host.Folder, "deploy");
                Assert.Contains("value=\"debug\"", File.ReadAllText(Path.Combine(deploy, "Web.config")));
                Assert.Equal("<h1>Home</h1>", File.ReadAllText(Path.Combine(deploy, "Views", "Home.cshtml")));
            }
        }
    
        private static EnvDTE.ProjectItem ContentItem(string path)
        {
            var item = new DteHost(typeof(EnvDTE.ProjectItem), ScprojHost.Dte.Calls);
            item.Handlers["Name"] = args => Path.GetFileName(path);
            item.Handlers["FileNames"] = args => path;
            item.Child("ProjectItems").Handlers["GetEnumerator"] = args => new EnvDTE.ProjectItem[0].GetEnumerator();
            var itemType = new DteHost(typeof(EnvDTE.Property), ScprojHost.Dte.Calls);
            itemType.Handlers["Name"] = args => "ItemType";
            itemType.Handlers["Value"] = args => "Content";
            item.Child("Properties").Handlers["GetEnumerator"] = args => new[] { itemType.As<EnvDTE.Property>() }.GetEnumerator();
            return item.As<EnvDTE.ProjectItem>();
        }

        /// <summary>
        /// AutoCopyChangedContentFileListener: its web project (web\web.csproj, content files in the given
        /// folders) as the shell hands it over when it loads.
        /// </summary>
        private static EnvDTE.Project LoadedWebProject(string web, params string[] files)
        {
            var project = new DteHost(typeof(EnvDTE.Project), ScprojHost.Dte.Calls);
            project.Handlers["FullName"] = args => Path.Combine(web, "web.csproj");
            project.Handlers["FileName"] = args => Path.Combine(web, "web.csproj");
            project.Handlers["Kind"] = args => "{349C5851-65DF-11DA-9384-00065B846F21}";
            project.Handlers["UniqueName"] = args => @"web\web.csproj";
            var items = files.Select(f => ContentItem(Path.Combine(web, f))).ToArray();
            project.Child("ProjectItems").Handlers["GetEnumerator"] = args => items.GetEnumerator();
            return project.As<EnvDTE.Project>();
        }

        private static object Field(AutoCopyChangedContentFileListener listener, string name)
        {
            return typeof(AutoCopyChangedContentFileListener).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(listener);
        }

        /// <summary>Queues a change for the listener's worker, as its file watcher does.</summary>
        private static void Queue(AutoCopyChangedContentFileListener listener, WatcherChangeTypes change, string path, string oldPath = null)
        {
            var changeEvent = Activator.CreateInstance(typeof(AutoCopyChangedContentFileListener).GetNestedType("FileChangeEvent", BindingFlags.NonPublic));
            changeEvent.GetType().GetProperty("ChangeType").SetValue(changeEvent, change);
            changeEvent.GetType().GetProperty("FilePath").SetValue(changeEvent, path);
            changeEvent.GetType().GetProperty("OldFilePath").SetValue(changeEvent, oldPath);
            var changedFiles = Field(listener, "_changedFiles");
            lock (Field(listener, "_changedFilesLock"))
                changedFiles.GetType().GetMethod("Add").Invoke(changedFiles, new object[] { changeEvent });
            ((System.Threading.AutoResetEvent)Field(listener, "_newChangedFilesEvent")).Set();
        }

        private static int QueuedCount(AutoCopyChangedContentFileListener listener)
        {
            lock (Field(listener, "_changedFilesLock"))
                return ((System.Collections.IEnumerable)Field(listener, "_changedFiles")).Cast<object>().Count();
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
                System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// AutoCopyChangedContentFileListener, started for a web project the solution has not loaded yet: it waits
        /// for the project to load, then copies its changed content files into SitecoreDeployFolder and deletes
        /// the deployed copy of a deleted one. A deleted or renamed folder takes along the deployed files of that
        /// folder only, not those of a sibling whose name begins with the folder's name. Changes still queued when
        /// the project unloads are dropped, and the copying goes on when it loads again; the listener stops when
        /// shut down.
        /// </summary>
        [Fact]
        public void ContentFilesOfALoadedWebProjectAreMirroredIntoTheDeployFolder()
        {
            using (var host = new ScprojHost(ScprojHost.DefaultProperties + "    <SitecoreDeployFolder>.\\deploy</SitecoreDeployFolder>\n", "",
                @"web\web.csproj", "<Project />",
                @"web\foo\a.cshtml", "a", @"web\foobar\b.cshtml", "b", @"web\foobarbaz\c.cshtml", "c",
                @"web\old\d.cshtml", "d", @"deploy\old\d.cshtml", "d"))
            {
                var web = Path.Combine(host.Folder, "web");
                var deploy = Path.Combine(host.Folder, "deploy");
                var fields = BindingFlags.Instance | BindingFlags.NonPublic;
                var type = typeof(AutoCopyChangedContentFileListener);
                AutoCopyChangedContentFileListener.InitSolutionListener(host.Package);
                var listener = new AutoCopyChangedContentFileListener(Guid.NewGuid(), Path.Combine(web, "web.csproj"), host.Node);
                try
                {
                    var project = LoadedWebProject(web, Path.Combine("foo", "a.cshtml"), Path.Combine("foobar", "b.cshtml"), Path.Combine("foobarbaz", "c.cshtml"), Path.Combine("old", "d.cshtml"));
                    type.GetMethod("_loadUnloadListener_ProjectLoaded", fields).Invoke(listener, new object[] { project, EventArgs.Empty });
                    Queue(listener, WatcherChangeTypes.Deleted, Path.Combine(web, "old", "d.cshtml"));
                    WaitFor(() => !File.Exists(Path.Combine(deploy, "old", "d.cshtml")));
                    Assert.False(File.Exists(Path.Combine(deploy, "old", "d.cshtml")));
                    foreach (var file in new[] { "foo", "foobar", "foobarbaz" }.Zip(new[] { "a", "b", "c" }, (d, f) => Path.Combine(d, f + ".cshtml")))
                        Queue(listener, WatcherChangeTypes.Changed, Path.Combine(web, file));
                    WaitFor(() => File.Exists(Path.Combine(deploy, "foobarbaz", "c.cshtml")));
                    Assert.Equal("a", File.ReadAllText(Path.Combine(deploy, "foo", "a.cshtml")));
                    Assert.Equal("b", File.ReadAllText(Path.Combine(deploy, "foobar", "b.cshtml")));
                    Assert.Equal("c", File.ReadAllText(Path.Combine(deploy, "foobarbaz", "c.cshtml")));

                    Queue(listener, WatcherChangeTypes.Renamed, Path.Combine(web, "qux"), Path.Combine(web, "foo"));
                    WaitFor(() => File.Exists(Path.Combine(deploy, "qux", "a.cshtml")));
                    Assert.True(File.Exists(Path.Combine(deploy, "qux", "a.cshtml")));
                    Assert.True(File.Exists(Path.Combine(deploy, "foobar", "b.cshtml")));
                    Queue(listener, WatcherChangeTypes.Deleted, Path.Combine(web, "foobar"));
                    WaitFor(() => !File.Exists(Path.Combine(deploy, "foobar", "b.cshtml")));
                    Assert.False(File.Exists(Path.Combine(deploy, "foobar", "b.cshtml")));
                    Assert.Equal("c", File.ReadAllText(Path.Combine(deploy, "foobarbaz", "c.cshtml")));

                    type.GetMethod("LoadUnloadListener_ProjectUnloading", fields).Invoke(listener, new object[] { project, EventArgs.Empty });
                    Queue(listener, WatcherChangeTypes.Changed, Path.Combine(web, "foobarbaz", "c.cshtml"));
                    WaitFor(() => QueuedCount(listener) == 0);
                    Assert.Equal(0, QueuedCount(listener));
                    File.WriteAllText(Path.Combine(web, "foobarbaz", "c.cshtml"), "c2");
                    type.GetMethod("_loadUnloadListener_ProjectLoaded", fields).Invoke(listener, new object[] { project, EventArgs.Empty });
                    Queue(listener, WatcherChangeTypes.Changed, Path.Combine(web, "foobarbaz", "c.cshtml"));
                    WaitFor(() => File.ReadAllText(Path.Combine(deploy, "foobarbaz", "c.cshtml")) == "c2");
                    Assert.Equal("c2", File.ReadAllText(Path.Combine(deploy, "foobarbaz", "c.cshtml")));
                }
                finally
                {
                    Assert.True(System.Threading.Tasks.Task.Run(() => listener.Shutdown()).Wait(5000));
                }
            }
        }

        /// <summary>
        /// SolutionListenerForProjectNotification, for a project that another TDS project of the solution bundles:
        /// renaming it rewrites the BundledProject and its ProjectReference to the project's new path; deleting it
        /// from the solution removes both and the CodeGenReferenceFile naming it.
        /// </summary>
        [Fact]
        public void BundledProjectReferencesFollowRenameAndRemoval()
        {
            using (var bundled = new ScprojHost())
            {
                bundled.Node.ProjectIDGuid = Guid.NewGuid();
                var id = bundled.Node.ProjectIDGuid.ToString("B");
                using (var host = new ScprojHost(ScprojHost.DefaultProperties,
                    "    <BundledProject Include=\"..\\Old\\Old.scproj\">\n      <ProjectId>" + id + "</ProjectId>\n    </BundledProject>\n" +
                    "    <ProjectReference Include=\"..\\Old\\Old.scproj\" />\n    <CodeGenReferenceFile Include=\"" + id + "\" />\n"))
                {
                    ScprojHost.Services.Solution.AddProject(bundled.Node);
                    ScprojHost.Dte.Child("Solution").Handlers["FullName"] = args => ScprojHost.Services.Solution.FullName;
                    var listener = new SolutionListenerForProjectNotification(host.Package);

                    Assert.Equal(0, listener.OnAfterRenameProject(bundled.Node));
                    var include = Assert.Single(host.Node.BuildProject.GetItems("BundledProject")).UnevaluatedInclude;
                    Assert.NotEqual(@"..\Old\Old.scproj", include);
                    Assert.EndsWith("test.scproj", include);
                    Assert.Equal(include, Assert.Single(host.Node.BuildProject.GetItems("ProjectReference")).UnevaluatedInclude);

                    bundled.Node.DeletingProject = true;
                    Assert.Equal(0, listener.OnBeforeCloseProject(bundled.Node, 1));
                    Assert.Empty(host.Node.BuildProject.GetItems("BundledProject"));
                    Assert.Empty(host.Node.BuildProject.GetItems("ProjectReference"));
                    Assert.Empty(host.Node.BuildProject.GetItems("CodeGenReferenceFile"));
                }
            }
        }
    }
}
