using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.Tests.Shared;
using VisualStudioHost;

namespace SollaRo.SitecoreProject.VSIP.Windows.Tests
{
    /// <summary>
    /// What Visual Studio does for the package's commands here: opens a copy of Sample/Sample.scproj as the project
    /// factory does, pointed at the connector site, and answers the modal dialogs the jobs show.
    /// </summary>
    internal static class Host
    {
        static Host()
        {
            // Mono keeps the registry in files: use a fresh one, before anything reads the registry.
            string registry = Path.Combine(Path.GetTempPath(), "vsip-windows-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            // Microsoft.Build finds its tool set through MSBUILD_EXE_PATH; under Mono that is xbuild's.
            if (Environment.GetEnvironmentVariable("MSBUILD_EXE_PATH") == null)
            {
                Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", "/usr/lib/mono/xbuild/14.0/bin/xbuild.exe");
            }
            // Mono's web client posts its completions to the calling thread's WinForms context, which a blocking call on
            // that thread never lets run; Visual Studio's runtime does not, so the calls here run without that context.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            UserSettings.Default.UpgradeSettings = false;
            UserSettings.Default.DisableTelemetryPopup = true;
            UserSettings.Default.BackgroundCacheLoading = false;
            UserSettings.Default.HideSameFields = false;
            UserSettings.Default.LightningSyncMode = false;
            Services = new HostServices(Path.Combine(registry, "Sample.sln"));
            Services.Add(typeof(SVsFileChangeEx), new FileChangeService());
            Services.Site();
            Package = new SitecoreProjectPackage();
            // the package's solution menu commands, as its Initialize registers them (its licence check stops it here)
            foreach (var field in typeof(SitecoreProjectPackage).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Where(f => f.FieldType == typeof(System.ComponentModel.Design.MenuCommand)))
                field.SetValue(null, new System.ComponentModel.Design.MenuCommand((s, e) => { }, new System.ComponentModel.Design.CommandID(GuidList.guidSitecoreProjectCmdSet3, 0)));
        }

        /// <summary>The IDE's services (its DTE with the output window and status bar).</summary>
        public static HostServices Services { get; private set; }

        public static SitecoreProjectPackage Package { get; private set; }

        public static string Output
        {
            get { return Services.Dte.OutputWindow.TextOf(TDSConstants.LOGGER_OUTPUT_WINDOW); }
        }

        /// <summary>
        /// Copies the sample project, sets its Sitecore URL and access guid (and makes the change given to its text),
        /// and loads it as the project factory does.
        /// </summary>
        public static SitecoreProjectNode OpenProject(string siteUrl, string accessGuid, string targetsFile = null, Func<string, string> change = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "vsip-sample-" + Guid.NewGuid().ToString("N"));
            WebHostSite.CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample"), folder);
            string file = Path.Combine(folder, "Sample.scproj");
            File.WriteAllText(file, File.ReadAllText(file)
                .Replace("http://127.0.0.1:1", siteUrl)
                .Replace("00000000-0000-0000-0000-000000000000", accessGuid)
                .Replace("</Project>", targetsFile == null ? "</Project>" : "  <Import Project=\"" + targetsFile + "\" />\n</Project>"));
            if (change != null)
            {
                File.WriteAllText(file, change(File.ReadAllText(file)));
            }

            SitecoreProjectNode project = new SitecoreProjectNode(Package);
            project.SetSite(Services);
            project.InitFileChangeListener();
            project.BuildEngine = new ProjectCollection();
            project.Package = Package;
            Guid guid = Guid.Empty;
            int canceled = 0;
            int logged = Output.Length;
            List<string> shown = Run(() =>
            {
                project.Load(file, folder, "Sample", 0, ref guid, out canceled);
                // The shell tells the project its configuration is active once the solution has it loaded.
                project.GlobalSolutionEvents.OnActiveProjectCfgChange(project);
            });
            if (shown.Count != 0 || Output.Substring(logged).Contains("Exception"))
            {
                throw new InvalidOperationException("Loading the project showed: " + string.Join("\n", shown) + Output.Substring(logged));
            }
            return project;
        }

        /// <summary>
        /// Runs the job while a timer works the modal dialogs it shows: <paramref name="work"/> may act on a dialog
        /// (and return true); any other dialog is closed with OK. Returns the text of the dialogs closed so.
        /// </summary>
        public static List<string> Run(Action job, Func<Form, bool> work = null, DialogResult answer = DialogResult.OK)
        {
            List<string> shown = new List<string>();
            HashSet<Form> worked = new HashSet<Form>();
            using (Timer closer = new Timer { Interval = 200 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        if (worked.Contains(form))
                        {
                            continue;
                        }
                        if (work != null && work(form))
                        {
                            worked.Add(form);
                            continue;
                        }
                        shown.Add(string.Join(" ", AllText(form).Where(t => !string.IsNullOrEmpty(t))));
                        form.DialogResult = answer;
                    }
                };
                closer.Start();
                job();
            }
            return shown;
        }

        /// <summary>Lets the message loop run until the condition holds (or a minute has passed).</summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddMinutes(1);
            while (!condition() && DateTime.Now < deadline)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        public static SitecoreItemNode FindItem(HierarchyNode parent, string sitecorePath)
        {
            for (HierarchyNode child = parent.FirstChild; child != null; child = child.NextSibling)
            {
                SitecoreItemNode item = child as SitecoreItemNode;
                if (item != null && string.Equals(item.SitecorePath, sitecorePath, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
                SitecoreItemNode found = FindItem(child, sitecorePath);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static IEnumerable<string> AllText(Control control)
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
