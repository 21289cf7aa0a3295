using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    /// <summary>
    /// Reads the solution-wide property files TdsGlobal.config (shared) and TdsGlobal.config.user (per user),
    /// which every TDS project imports, and watches them so that open projects are reloaded when they change.
    /// </summary>
    internal static class GlobalPropertyFileManager
    {
        internal enum GlobalFileLocation
        {
            Sitecore,
            User
        }

        internal class PropertyInfo
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public GlobalFileLocation PropertyLocation { get; set; }
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, PropertyInfo> _cache = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);

        internal static void ClearGlobalPropertyCache()
        {
            lock (_lock)
            {
                _cache.Clear();
            }
        }

        /// <summary>
        /// The value a global file sets for the property under the configuration; the user file wins over
        /// the shared one. Null when neither file sets it.
        /// </summary>
        internal static PropertyInfo GetGlobalPropertyValue(string configuration, string propertyName)
        {
            string key = (configuration ?? string.Empty) + "|" + propertyName;
            lock (_lock)
            {
                PropertyInfo info;
                if (_cache.TryGetValue(key, out info))
                {
                    return info;
                }
                string globalFile = Support.GetGlobalFilePath();
                info = ReadProperty(globalFile == null ? null : globalFile + ".user", configuration, propertyName, GlobalFileLocation.User)
                    ?? ReadProperty(globalFile, configuration, propertyName, GlobalFileLocation.Sitecore);
                _cache[key] = info;
                return info;
            }
        }

        private static PropertyInfo ReadProperty(string file, string configuration, string propertyName, GlobalFileLocation location)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }
            var globals = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(configuration))
            {
                globals["Configuration"] = configuration;
            }
            using (var collection = new MSBuild.ProjectCollection(globals))
            {
                var project = collection.LoadProject(file);
                var property = project.GetProperty(propertyName);
                if (property == null || property.IsEnvironmentProperty || property.IsGlobalProperty)
                {
                    return null;
                }
                return new PropertyInfo { Name = propertyName, Value = property.EvaluatedValue, PropertyLocation = location };
            }
        }

        /// <summary>
        /// Watches the solution's global property files and raises ReloadProjects when one of them changes.
        /// </summary>
        internal class GlobalPropertyFileManagerSolutionListener : SolutionListener
        {
            private FileSystemWatcher _watcher;

            public event EventHandler ReloadProjects;

            public GlobalPropertyFileManagerSolutionListener(IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
            }

            public override int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
            {
                StartWatching();
                return VSConstants.S_OK;
            }

            public override int OnBeforeCloseSolution(object pUnkReserved)
            {
                StopWatching();
                ClearGlobalPropertyCache();
                return VSConstants.S_OK;
            }

            private void StartWatching()
            {
                StopWatching();
                string globalFile = Support.GetGlobalFilePath();
                if (string.IsNullOrEmpty(globalFile))
                {
                    return;
                }
                _watcher = new FileSystemWatcher(Path.GetDirectoryName(globalFile), Path.GetFileName(globalFile) + "*");
                _watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
                _watcher.Changed += GlobalFile_Changed;
                _watcher.Created += GlobalFile_Changed;
                _watcher.Deleted += GlobalFile_Changed;
                _watcher.Renamed += GlobalFile_Changed;
                _watcher.EnableRaisingEvents = true;
            }

            private void StopWatching()
            {
                if (_watcher != null)
                {
                    _watcher.EnableRaisingEvents = false;
                    _watcher.Dispose();
                    _watcher = null;
                }
            }

            private void GlobalFile_Changed(object sender, FileSystemEventArgs e)
            {
                ClearGlobalPropertyCache();
                var handler = ReloadProjects;
                if (handler != null)
                {
                    UIThread.Instance.RunAsync(() => handler(this, EventArgs.Empty));
                }
            }

            /// <summary>
            /// Reports a reload that could not save a project and asks the user to close the solution.
            /// </summary>
            internal void GlobalFileError(Exception ex, IEnumerable<ProjectInfo> projects)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                Support.ShowErrorMessage(string.Format(Resources.ErrorCouldNotLoadGlobalConfig, ex.Message), MessageBoxButtons.OK);
            }

            protected override void Dispose(bool disposing)
            {
                StopWatching();
                base.Dispose(disposing);
            }
        }
    }
}
