/*
 * Runs an uploaded package install on a background thread and reports on it through static fields.
 * StartInstall writes the bytes to a timestamped zip under the site's serialization folder, resets
 * the shared status fields and starts ExecuteInstallPackage on a new thread with that path. The
 * worker updates InstallMessage as it goes and, whatever happens, sets InstallComplete and clears
 * InstallThread so a later upload can start. GetStatus reads those same fields from the caller's
 * thread, while ContainsPackage separately checks the archive database for a recorded matching
 * package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using SollaRo.SitecoreProject.Utilities.TdsCore;
using Sitecore;
using Sitecore.Data.Proxies;
using Sitecore.DynamicSerialization;
using Sitecore.Install;
using Sitecore.Install.Framework;
using Sitecore.Install.Utils;
using Sitecore.SecurityModel;

namespace SollaRo.SitecoreProject.Service.Packaging
{
    /// <summary>
    /// Class to handle package installation functionality
    /// </summary>
    public static class PackageInstaller
    {
        /// <summary>
        /// The thread we use
        /// </summary>
        internal static Thread InstallThread;

        /// <summary>
        /// Guards starting the install thread
        /// </summary>
        private static readonly object InstallLock = new object();

        /// <summary>
        /// The installation status
        /// </summary>
        internal static string InstallMessage;

        /// <summary>
        /// True when the installation is complete
        /// </summary>
        internal static bool InstallComplete = true;

        /// <summary>
        /// The exception
        /// </summary>
        internal static Exception InstallError;

        /// <summary>
        /// Returns true if the package has been installed
        /// </summary>
        /// <param name="pkgInfo">The package information.</param>
        internal static bool ContainsPackage(PackageInfo pkgInfo)
        {
            using (new ProxyDisabler())
            {
                using (new SecurityDisabler())
                {
                    // Package history is read from the archive database; if that database is not
                    // configured the method falls through and reports false.
                    var historyDb = Sitecore.Configuration.Factory.GetDatabase(Sitecore.Configuration.KnownDatabase.Archive);

                    if (historyDb != null)
                    {
                        // The item path is a fixed folder plus the code project name, so each
                        // project maps to one history item whose versions are compared below.
                        var query = string.Concat("fast://sitecore/system/archives/tds packages/{15C5327E-15C8-4B8C-91C5-0CAA2B483C08}/", pkgInfo.CodeProjectName);

                        var item = historyDb.GetItem(query);
                        if (item == null)
                            return false;

                        foreach (Sitecore.Data.Items.Item ver in item.Versions.GetVersions())
                        {
                            // A version matches only when all six fields equal pkgInfo's values
                            // exactly, using ordinal case-sensitive comparison; a version that
                            // differs only in CodeRevision does not count.
                            if (ver["PackageName"] == pkgInfo.PackageName
                                && ver["CodeProjectName"] == pkgInfo.CodeProjectName
                                && ver["SvnPath"] == pkgInfo.SvnPath
                                && ver["CodeRevision"] == pkgInfo.CodeRevision
                                && ver["CreatedByHost"] == pkgInfo.CreatedByHost
                                && ver["CreatedByUser"] == pkgInfo.CreatedByUser
                                )
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Installs the package.
        /// </summary>
        /// <param name="httpServerUtility">The HTTP server utility.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileData">The file data.</param>
        /// <exception cref="System.InvalidOperationException">Thrown when the background thread is already running.  Check status, or kill the worker thread if it hangs.</exception>
        internal static void StartInstall(HttpServerUtility httpServerUtility, string fileName, byte[] fileData)
        {
            // The lock makes the InstallThread check and its assignment one step, so two
            // concurrent uploads cannot both pass the null test; only starting is guarded, not the
            // worker's later updates.
            lock (InstallLock)
            {
            // The worker sets InstallThread back to null in its finally block, so this throws only
            // while an install is still running.
            if (InstallThread != null)
                throw new InvalidOperationException("Background thread is already running");

            LogUtil.Info("Uploading Package: " + fileName, typeof(PackageInstaller));

            // local file
            var serializationFolder = Path.GetFullPath(httpServerUtility.MapPath("~/serialization"));
            // A trailing separator is added so the prefix test below rejects sibling folders such
            // as serialization2 whose path begins with the same text.
            if (!serializationFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                serializationFolder += Path.DirectorySeparatorChar;
            var localFilename = Path.GetFullPath(Path.Combine(serializationFolder, string.Format("Upload-{0}-{1:yyyyMMddhhmmss}.zip", fileName, DateTime.Now)));
            // GetFullPath resolves any .. segments carried in fileName; if they climb out of the
            // serialization folder, the result no longer starts with it and the call fails before
            // anything is written.
            if (!localFilename.StartsWith(serializationFolder, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid package file name", "fileName");
            // File.OpenWrite does not truncate, so an existing file of the same name is removed
            // first; otherwise a shorter upload would leave old trailing bytes in the zip.
            if (File.Exists(localFilename))
                File.Delete(localFilename);

            // write the file
            var fs = File.OpenWrite(localFilename);
            try
            {
                fs.Write(fileData, 0, fileData.Length);
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }

            // Status is reset before the thread starts, so a GetStatus call right afterwards sees
            // an incomplete install rather than the previous run's message or error.
            InstallMessage = "";
            InstallError = null;
            InstallComplete = false;
            InstallThread = new Thread(ExecuteInstallPackage);
            // The worker receives the path as its thread argument; the lock is released once Start
            // returns, not when installation ends.
            InstallThread.Start(localFilename);
            }
        }

        /// <summary>
        /// Executes the install package.
        /// </summary>
        /// <param name="param">The parameter.</param>
        private static void ExecuteInstallPackage(object param)
        {
            try
            {
                var localFilename = param as string;
                // Handles a missing argument or a file removed between upload and start; in that
                // case the run still ends complete with no error set.
                if (string.IsNullOrEmpty(localFilename) || !File.Exists(localFilename))
                {
                    InstallMessage = "File not found";
                }
                else
                {
                    InstallMessage = "Installing: " + localFilename;

                    using (new ProxyDisabler())
                    using (new SecurityDisabler())
                    {
                        var installer = new Installer();
                        // The install runs with proxies and security disabled and with the context
                        // class below, which keeps database names unchanged and only logs missing
                        // objects.
                        installer.InstallPackage(localFilename, new TDSInstallContext());
                    }

                    InstallMessage = "Installation Complete";
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and stored rather than rethrown, since an unhandled
                // exception on a background thread ends the process; GetStatus surfaces the stored
                // error later.
                LogUtil.Error("Installation exception", ex, typeof(PackageInstaller));
                InstallMessage = "Installation error: " + ex.Message;
                InstallError = ex;
            }
            finally
            {
                // Runs on success, error or missing file alike, so InstallComplete never stays
                // false and a new StartInstall is allowed.
                InstallComplete = true;
                InstallThread = null;
            }
        }

        /// <summary>
        /// Gets the installation status.
        /// </summary>
        /// <returns>PackageInstallStatus.</returns>
        /// <exception cref="System.Exception">Thrown when the installation failed.</exception>
        internal static PackageInstallStatus GetStatus()
        {
            // Once an install fails, every call throws with the stored exception as inner
            // exception until the next StartInstall clears it.
            if (InstallError != null)
                throw new Exception("Error installing package", InstallError);

            var status = new PackageInstallStatus();
            status.Complete = InstallComplete;
            status.Status = InstallMessage;
            return status;
        }

        #region Install Context Class
        /// <summary>
        /// Processing context passed to Installer.InstallPackage: each instance gets a fresh task
        /// ID, keeps data and post actions in its own collections, logs through SitecoreLogger and
        /// writes output to DefaultOutput; the Skip and ShowSourceInfo flags default to false.
        /// </summary>
        public class TDSInstallContext : AspectBase, IProcessingContext
        {
            internal Dictionary<string, object> DataItems = new Dictionary<string, object>();
            internal List<IProcessor<IProcessingContext>> PostActionList = new List<IProcessor<IProcessingContext>>();
            internal ILogger Logger = new SitecoreLogger();
            internal ITaskOutput TaskOutput = new DefaultOutput();
            internal string TaskIdentifier = Sitecore.Data.ID.NewID.ToString();
            internal bool SourceInfoEnabled;
            internal bool CompressionSkipped;
            internal bool DataSkipped;
            internal bool PropertiesSkipped;
            public bool ShowSourceInfo { get { return SourceInfoEnabled; } set { SourceInfoEnabled = value; } }
            public bool SkipCompression { get { return CompressionSkipped; } set { CompressionSkipped = value; } }
            public bool SkipData { get { return DataSkipped; } set { DataSkipped = value; } }
            public bool SkipProperties { get { return PropertiesSkipped; } set { PropertiesSkipped = value; } }
            public IDictionary<string, object> Data => DataItems;
            public ILogger Log => Logger;
            /// <summary>
            /// Each database named in the package is installed into the database with the same
            /// name; no remapping is done.
            /// </summary>
            public string MapDatabase(string database) => database;
            /// <summary>
            /// A missing required object is only logged at info level and does not stop the
            /// install.
            /// </summary>
            public void ObjectNotFound(string key, string description) => LogUtil.Info($"TDSInstallContext.ObjectNotFound -- required key not found ({key}) / parent = {description}", this);
            public ITaskOutput Output => TaskOutput;
            public IList<IProcessor<IProcessingContext>> PostActions => PostActionList;
            public string TaskID => TaskIdentifier;
        }
        #endregion
    }
}
