/*
 * Mirrors edits to a web project's content files into a deploy folder taken from the Sitecore
 * project's current configuration. A FileSystemWatcher on the project folder queues change, delete
 * and rename events into a locked set. A background worker thread drains that set and hands each
 * event to the UI thread, where EnvDTE project items decide whether the file is content and
 * whether a config transform applies. The target is then copied, transformed, moved or deleted.
 * Lowercased sets of known content files and folders let deletes and renames be matched after the
 * source is gone. A static solution listener reports project load and unload, which turn the work
 * on and off through the watched project info, and Shutdown stops the watcher and joins the
 * worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
    /// <summary>
    /// One instance exists per watched web project; all instances share the static load/unload
    /// listener created by InitSolutionListener.
    /// </summary>
    internal class AutoCopyChangedContentFileListener
    {
        /// <summary>
        /// Local path of the watched project file; the watcher observes its directory, and it is
        /// compared with Project.FullName on load and unload.
        /// </summary>
        private string _projectPath;
        private SitecoreProjectNode _sitecoreProject;
        private FileSystemWatcher _fsWatcher;
        private System.Threading.Thread _fileUpdateWorkerThread;
        /// <summary>
        /// Pending events keyed by change type plus new path (OldFilePath is ignored by the
        /// comparer), so repeated events for one file collapse into one entry. Guarded by
        /// _changedFilesLock.
        /// </summary>
        private readonly HashSet<FileChangeEvent> _changedFiles = new HashSet<FileChangeEvent>(new FileChangeEventEqualityComparer());
        /// <summary>
        /// Signalled by the watcher handlers and by Shutdown to wake the worker once it has drained
        /// the queue; auto-reset, so one Set releases one wait.
        /// </summary>
        private readonly AutoResetEvent _newChangedFilesEvent = new AutoResetEvent(false);
        private readonly object _changedFilesLock = new object();
        /// <summary>
        /// Lowercased full paths of files known to be content, used to recognise deletes and
        /// renames of files that no longer exist on disk and so can't be looked up as project
        /// items.
        /// </summary>
        private readonly HashSet<string> _knownContentFiles = new HashSet<string>();
        /// <summary>
        /// Lowercased folders holding known content, plus every ancestor up to the project folder,
        /// so deleting or renaming any of those folders can be matched.
        /// </summary>
        private readonly HashSet<string> _knownFolders = new HashSet<string>();
        private bool _abortFileUpdates;
        /// <summary>
        /// Null while the project is unloaded or wasn't found; both watcher handlers drop events
        /// and the worker discards queued events while it is null.
        /// </summary>
        private ProjectInfo _watchedProjectInfo;
        private Guid _projectId;
        /// <summary>
        /// Static, so InitSolutionListener must run before any instance is constructed, because the
        /// constructor subscribes to its events.
        /// </summary>
        private static ProjectLoadUnloadListener _loadUnloadListener;

        /// <summary>
        /// Creates the shared listener and returns it as a SolutionListener so the caller can wire
        /// it into the solution events.
        /// </summary>
        public static SolutionListener InitSolutionListener(SitecoreProjectPackage package)
        {
            _loadUnloadListener = new ProjectLoadUnloadListener(package);

            return _loadUnloadListener;
        }

        /// <summary>
        /// The order matters: the watcher starts before the project info is looked up, and its
        /// handlers ignore events until that info is set. The worker starts before the known-item
        /// sets are filled.
        /// </summary>
        public AutoCopyChangedContentFileListener(
            Guid projectId,
            string projectPath,
            SitecoreProjectNode sitecoreProject)
        {
            _projectId = projectId;
            // Converts a file URI or plain path to a local path so later comparisons and Path
            // calls see a normal Windows path.
            _projectPath = new Uri(projectPath).LocalPath;
            _sitecoreProject = sitecoreProject;
            ExtensibilitySupport.WriteMessageToOutputWindow("{1:T}: Start autocopy content changes for {0}", _projectPath, DateTime.Now);
            InitFileWatcher();
            FindWatchedProjectInfo();
            StartFileUpdateWorker();
            CollectKnownItemsInProject();
            _loadUnloadListener.ProjectUnloading += LoadUnloadListener_ProjectUnloading;
            _loadUnloadListener.ProjectLoaded += _loadUnloadListener_ProjectLoaded;
        }

        /// <summary>
        /// Re-attaches to the project when it is loaded again after an unload, but only if FullName
        /// matches exactly and no project info is held. The known files are then rebuilt from the
        /// freshly loaded project items.
        /// </summary>
        void _loadUnloadListener_ProjectLoaded(object sender, EventArgs e)
        {
            var project = sender as Project;
            if (project != null)
            {
                if (project.FullName == _projectPath && _watchedProjectInfo == null)
                {
                    _watchedProjectInfo = new ProjectInfo
                                              {
                                                  Project = project,
                                                  ProjectId = _projectId,
                                                  Type = Guid.Parse(project.Kind),
                                                  UniqueName = project.UniqueName,
                                              };
                    CollectKnownItemsInProject();
                }
            }
        }

        /// <summary>
        /// Clearing the info on unload stops new events from being queued and makes the worker drop
        /// any that are still pending.
        /// </summary>
        void LoadUnloadListener_ProjectUnloading(object sender, EventArgs e)
        {
            var project = sender as Project;
            if (project != null)
            {
                if (project.FullName == _projectPath)
                {
                    _watchedProjectInfo = null;
                }
            }
        }

        /// <summary>
        /// Moves watching to a new project location. The old watcher is disposed first so no events
        /// arrive for the old folder. An empty path leaves no watcher at all while the worker
        /// thread keeps running.
        /// </summary>
        public void UpdateProjectPath(string newProjectPath, Guid newProjectId)
        {
            if (_fsWatcher != null)
            {
                _fsWatcher.Dispose();
                _fsWatcher = null;
            }

            if (!string.IsNullOrEmpty(newProjectPath))
            {
                _projectPath = new Uri(newProjectPath).LocalPath;
                _projectId = newProjectId;
                InitFileWatcher();
                FindWatchedProjectInfo();
                CollectKnownItemsInProject();
            }
            else
            {
                _projectPath = null;
            }
        }

        /// <summary>
        /// Tries up to 10 times, sleeping 5 seconds after each TimeoutException from the UI-thread
        /// dispatch, so the constructor may block for up to about 50 seconds. After ten timeouts it
        /// returns with _watchedProjectInfo unchanged.
        /// </summary>
        private void FindWatchedProjectInfo()
        {
            const int MAX_TRIES = 10;
            for (var i = 0; i != MAX_TRIES; ++i)
            {
                try
                {
                    Support.DispatchToUIThread(() =>
                        {
                            // When no web project has the id, FirstOrDefault yields a default pair
                            // whose Value is null, so the listener stays idle until ProjectLoaded
                            // supplies the project.
                            _watchedProjectInfo = Support.GetWebProjects(true)
                                .Where(kvp => kvp.Value.ProjectId == _projectId)
                                .FirstOrDefault().Value;
                        });
                    break;
                }
                catch (TimeoutException)
                {
                    System.Threading.Thread.Sleep(5000);
                }
            }
        }

        /// <summary>
        /// Only the content-file set is reset here; the recursive overload then walks the whole
        /// item tree of the project.
        /// </summary>
        private void CollectKnownItemsInProject()
        {
            _knownContentFiles.Clear();
            if (_watchedProjectInfo != null)
            {
                CollectKnownItemsInProject(_watchedProjectInfo.Project.ProjectItems, _watchedProjectInfo.Project.FileName);
            }
        }

        /// <summary>
        /// Depth-first over every item and its nested items, so files under folders and dependent
        /// files such as config transforms are all visited. projectPath is the project file, whose
        /// directory bounds the folder walk.
        /// </summary>
        private void CollectKnownItemsInProject(ProjectItems projectItems, string projectPath)
        {
            foreach (ProjectItem projectItem in projectItems)
            {
                if (IsProjectItemAContentItem(projectItem))
                {
                    // FileNames is indexed from 0 here; the first name is taken as the item's full
                    // path.
                    var filePath = projectItem.FileNames[0];
                    _knownContentFiles.Add(filePath.ToLower());
                    var folderPath = Path.GetDirectoryName(filePath).ToLower();
                    AddDirectoryPaths(Path.GetDirectoryName(projectPath).ToLower(), folderPath.ToLower());
                }

                CollectKnownItemsInProject(projectItem.ProjectItems, projectPath);
            }
        }

        /// <summary>
        /// Adds directoryPath and then each parent until it reaches the project folder or a folder
        /// already recorded. Example: project folder c:\web and folder c:\web\a\b adds c:\web\a\b,
        /// c:\web\a and c:\web, and a later c:\web\a\c stops after adding itself because c:\web\a
        /// is known.
        /// </summary>
        private void AddDirectoryPaths(string projectPath, string directoryPath)
        {
            if (_knownFolders.Contains(directoryPath))
            {
                return;
            }

            _knownFolders.Add(directoryPath);
            if (directoryPath == projectPath)
            {
                return;
            }

            AddDirectoryPaths(projectPath, Path.GetDirectoryName(directoryPath));
        }

        /// <summary>
        /// A plain foreground thread. It ends only when Shutdown sets the abort flag and wakes it,
        /// or when too many COM errors end it.
        /// </summary>
        private void StartFileUpdateWorker()
        {
            _fileUpdateWorkerThread = new System.Threading.Thread(FileUpdateWorker);
            _fileUpdateWorkerThread.Start();
        }

        /// <summary>
        /// Loop shape: sleep 100 ms, drain the queue in snapshot passes until it is empty, then
        /// block on the event. COM failures trigger a 2 second pause and a retry, and any other
        /// exception ends the thread after logging.
        /// </summary>
        private void FileUpdateWorker(object param)
        {
            try
            {
                int errorRetryCount = 0;
                while (!_abortFileUpdates)
                {
                    // The short sleep before each drain lets a burst of watcher events for one
                    // save pile up so duplicates collapse in the set.
                    System.Threading.Thread.Sleep(100);

                    try
                    {
                        while (true)
                        {
                            // The snapshot is taken under the lock, but the events are processed
                            // outside it so the watcher handlers are never blocked by file I/O or
                            // UI-thread calls.
                            var changedFilesCopy = new List<FileChangeEvent>();
                            lock (_changedFilesLock)
                            {
                                if (!_changedFiles.Any())
                                {
                                    break;
                                }

                                changedFilesCopy.AddRange(_changedFiles);
                            }

                            // With no project loaded the snapshot is dropped rather than kept, so
                            // edits made while unloaded are never copied.
                            if (_watchedProjectInfo == null)
                            {
                                // Unloaded. Just skip events
                                lock (_changedFilesLock)
                                {
                                    _changedFiles.RemoveWhere(c => changedFilesCopy.Contains(c));
                                }

                                continue;
                            }

                            foreach (var changedFileEvent in changedFilesCopy)
                            {
                                // The loop variable is copied into a local because each lambda
                                // captures it and runs on the UI thread.
                                var processEvent = changedFileEvent;
                                if (processEvent.ChangeType == WatcherChangeTypes.Changed)
                                {
                                    // EnvDTE project items must be touched on the UI thread, so
                                    // each event's whole handling runs there. Any exception other
                                    // than COMException then comes back to the outer catch and
                                    // ends the worker.
                                    Support.DispatchToUIThread(() =>
                                                                   {
                                                                       var filePath = processEvent.FilePath;
                                                                       ProjectItem projectItem = GetProjectItem(filePath, _watchedProjectInfo.Project.ProjectItems);
                                                                       if (IsContentItem(projectItem))
                                                                       {
                                                                           // The transformable check runs first. Example with
                                                                           // Debug active: a change to web.config writes the
                                                                           // web.Debug.config-transformed result, a change to
                                                                           // web.Debug.config re-transforms its parent
                                                                           // web.config, and a change to web.Release.config is
                                                                           // copied as a plain file.
                                                                           if (IsTransformableConfig(projectItem))
                                                                           {
                                                                               UpdateConfigWithTransformableConfig(projectItem);
                                                                           }
                                                                           else if (IsTransformationConfig(projectItem))
                                                                           {
                                                                               UpdateConfigWithTransformConfig(projectItem);
                                                                           }
                                                                           else
                                                                           {
                                                                               UpdateChangedFile(filePath);
                                                                           }
                                                                       }
                                                                   });
                                }
                                else if (processEvent.ChangeType == WatcherChangeTypes.Deleted)
                                {
                                    Support.DispatchToUIThread(() =>
                                                                   {
                                                                       // A deleted path can be a file or a folder, and
                                                                       // neither can be inspected any more, so both
                                                                       // known-path sets are checked.
                                                                       if (_knownContentFiles.Contains(processEvent.FilePath.ToLower()))
                                                                       {
                                                                           try
                                                                           {
                                                                               var targetFilePath = GetTargetFilePath(processEvent.FilePath);
                                                                               RemoveReadonlyAttribute(targetFilePath);
                                                                               File.Delete(targetFilePath);
                                                                               ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncDeleteComplete, processEvent.FilePath);
                                                                               _knownContentFiles.Remove(processEvent.FilePath.ToLower());
                                                                           }
                                                                           catch (Exception ex)
                                                                           {
                                                                               ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                                                                               ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                                                                           }
                                                                       }

                                                                       if (_knownFolders.Contains(processEvent.FilePath.ToLower()))
                                                                       {
                                                                           try
                                                                           {
                                                                               var folderPath = processEvent.FilePath.ToLower();
                                                                               _knownFolders.Remove(folderPath);
                                                                               // The separator suffix keeps sibling folders with a
                                                                               // shared prefix out of the match: deleting
                                                                               // c:\web\img removes c:\web\img\a.png but not
                                                                               // c:\web\images\b.png.
                                                                               var toRemove = _knownContentFiles.Where(f => f.StartsWith(folderPath + Path.DirectorySeparatorChar)).ToList();
                                                                               // Deletion stops at the first failing file, because
                                                                               // the try wraps the whole loop. The remaining files
                                                                               // stay in the known set.
                                                                               foreach (var r in toRemove)
                                                                               {
                                                                                   var targetFilePath = GetTargetFilePath(r);
                                                                                   RemoveReadonlyAttribute(targetFilePath);
                                                                                   File.Delete(targetFilePath);
                                                                                   ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncDeleteComplete, targetFilePath);
                                                                                   _knownContentFiles.Remove(r);
                                                                               }
                                                                           }
                                                                           catch (Exception ex)
                                                                           {
                                                                               ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                                                                               ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                                                                           }

                                                                       }

                                                                   });
                                }
                                else if (processEvent.ChangeType == WatcherChangeTypes.Renamed)
                                {
                                    Support.DispatchToUIThread(() =>
                                    {
                                        // The item is looked up by its new path so a file renamed
                                        // into content that was never copied before can still be
                                        // recognised.
                                        var projectItem = GetProjectItem(processEvent.FilePath, _watchedProjectInfo.Project.ProjectItems);
                                        // A known file has its existing target moved rather than
                                        // copied again. File.Move throws if the old target is
                                        // missing or the new one already exists, and that is only
                                        // logged.
                                        if (_knownContentFiles.Contains(processEvent.OldFilePath.ToLower()))
                                        {
                                            try
                                            {
                                                var oldTargetFilePath = GetTargetFilePath(processEvent.OldFilePath);
                                                var targetFilePath = GetTargetFilePath(processEvent.FilePath);
                                                File.Move(oldTargetFilePath, targetFilePath);
                                                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncRenameComplete, processEvent.OldFilePath, processEvent.FilePath);
                                                _knownContentFiles.Remove(processEvent.OldFilePath.ToLower());
                                                _knownContentFiles.Add(processEvent.FilePath.ToLower());
                                            }
                                            catch (Exception ex)
                                            {
                                                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                                                ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                                            }
                                        }
                                        else if (IsContentItem(projectItem))
                                        {
                                            UpdateChangedFile(processEvent.FilePath);
                                        }

                                        // A renamed folder carries its known files along. Each
                                        // target is moved under the new folder name, creating the
                                        // target folder first because File.Move won't create
                                        // directories.
                                        var oldFolderPathKey = processEvent.OldFilePath.ToLower();
                                        if (_knownFolders.Contains(oldFolderPathKey))
                                        {
                                            _knownFolders.Remove(oldFolderPathKey);
                                            _knownFolders.Add(processEvent.FilePath.ToLower());
                                            // The list is materialised before the loop because the
                                            // loop changes _knownContentFiles.
                                            var knownFilesCopy = _knownContentFiles.Where(f => f.StartsWith(oldFolderPathKey + Path.DirectorySeparatorChar)).ToList();
                                            foreach (var knownFile in knownFilesCopy)
                                            {
                                                try
                                                {
                                                    // Example: old folder c:\web\img renamed to
                                                    // c:\web\pics with known file c:\web\img\a.png gives
                                                    // Substring after "c:\web\img\" = a.png, so the new
                                                    // path is c:\web\pics\a.png.
                                                    var newFilePath = Path.Combine(processEvent.FilePath, knownFile.Substring(oldFolderPathKey.Length + 1));
                                                    var targetFilePath = GetTargetFilePath(newFilePath);
                                                    var targetFolderPath = Path.GetDirectoryName(targetFilePath);
                                                    if (!Directory.Exists(targetFolderPath))
                                                    {
                                                        Directory.CreateDirectory(targetFolderPath);
                                                    }
                                                    var oldTargetFilePath = GetTargetFilePath(knownFile);
                                                    File.Move(oldTargetFilePath, targetFilePath);
                                                    _knownContentFiles.Remove(knownFile);
                                                    _knownContentFiles.Add(newFilePath.ToLower());
                                                }
                                                catch (Exception ex)
                                                {
                                                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                                                    ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                                                }
                                            }
                                        }

                                    });
                                }
                            }

                            // The retry counter resets after every snapshot that is processed
                            // without a COM error.
                            errorRetryCount = 0;
                            lock (_changedFilesLock)
                            {
                                // List.Contains uses reference equality because FileChangeEvent
                                // has no Equals of its own. A change event re-queued during
                                // processing is a new instance, so it survives this removal and is
                                // handled in the next pass.
                                _changedFiles.RemoveWhere(c => changedFilesCopy.Contains(c));
                            }
                        }

                        // Reached only once a pass finds the set empty; the loop then waits for a
                        // handler or Shutdown to signal.
                        _newChangedFilesEvent.WaitOne();
                    }
                    catch (COMException)
                    {
                        // The old value is compared before incrementing, so the eleventh
                        // consecutive COM failure is rethrown and ends the worker through the
                        // outer catch.
                        if (errorRetryCount++ == 10)
                        {
                            throw;
                        }

                        System.Threading.Thread.Sleep(2000);
                    }
                }
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow("AutoCopyFileUpdateWorker failed");
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                // Clearing the thread reference lets Shutdown skip the Join, since the thread is
                // ending anyway.
                _fileUpdateWorkerThread = null;
            }
        }

        /// <summary>
        /// The transform file is a nested item, so the config it transforms is the owner of its
        /// collection; the transform is then re-applied from that parent.
        /// </summary>
        private void UpdateConfigWithTransformConfig(ProjectItem projectItem)
        {
            var originalConfigProjectItem = projectItem.Collection.Parent as ProjectItem;
            UpdateConfigWithTransformableConfig(originalConfigProjectItem);
        }

        /// <summary>
        /// Writes the source config transformed by the active configuration's transform into the
        /// target. If there is no transform, the engine can't transform, or the transform throws,
        /// it falls through and copies the file unchanged.
        /// </summary>
        private void UpdateConfigWithTransformableConfig(ProjectItem projectItem)
        {
            var changedFile = projectItem.FileNames[0];
            var transformProjectItem = GetTransformProjectItem(projectItem);
            if (transformProjectItem != null)
            {
                var transformFilePath = transformProjectItem.FileNames[0];
                // The source config is recorded as known even when the transform later fails, so
                // later deletes and renames are still mirrored.
                AddFileToKnownFileCache(changedFile);
                var transformEngine = new ConfigTransformEngineWrapper(_sitecoreProject);
                if (transformEngine.CanTransform())
                {
                    try
                    {
                        var targetFilePath = GetTargetFilePath(changedFile);
                        var targetFolderPath = Path.GetDirectoryName(targetFilePath);
                        if (!Directory.Exists(targetFolderPath))
                        {
                            Directory.CreateDirectory(targetFolderPath);
                        }

                        RemoveReadonlyAttribute(targetFilePath);
                        transformEngine.OpenSourceFile(changedFile);
                        transformEngine.OpenTransformFile(transformFilePath);
                        transformEngine.WriteTransformedFile(targetFilePath);
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncTransformUpdateComplete, changedFile, transformFilePath);
                        // Returning here on success skips the plain copy below, which would
                        // otherwise overwrite the transformed output.
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                    }
                }
            }

            UpdateChangedFile(changedFile);
        }

        /// <summary>
        /// Copies one file to its mirrored location, creating folders as needed. Errors are logged
        /// as non-fatal so one bad file doesn't stop the worker.
        /// </summary>
        private void UpdateChangedFile(string changedFile)
        {
            AddFileToKnownFileCache(changedFile);
            try
            {
                string targetFilePath = GetTargetFilePath(changedFile);
                string targetFolderPath = Path.GetDirectoryName(targetFilePath);
                if (!Directory.Exists(targetFolderPath))
                {
                    Directory.CreateDirectory(targetFolderPath);
                }

                // The read-only flag is cleared before overwriting, and cleared again afterwards
                // because the copy can carry the source file's read-only attribute onto the
                // target.
                RemoveReadonlyAttribute(targetFilePath);
                File.Copy(changedFile, targetFilePath, true);
                RemoveReadonlyAttribute(targetFilePath);
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncUpdateComplete, changedFile);
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Records a copied file and its folder chain so later deletes and renames of either can be
        /// mirrored. Requires _watchedProjectInfo to be set, since its project folder bounds the
        /// folder walk.
        /// </summary>
        private void AddFileToKnownFileCache(string changedFile)
        {
            var fileTestValue = changedFile.ToLower();
            if (!_knownContentFiles.Contains(fileTestValue))
            {
                _knownContentFiles.Add(fileTestValue);
            }

            var folderPath = Path.GetDirectoryName(changedFile).ToLower();
            if (!_knownFolders.Contains(folderPath))
            {
                AddDirectoryPaths(Path.GetDirectoryName(_watchedProjectInfo.Project.FileName).ToLower(), folderPath);
            }
        }

        private void RemoveReadonlyAttribute(string targetFilePath)
        {
            if (File.Exists(targetFilePath))
            {
                var attributes = File.GetAttributes(targetFilePath);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    File.SetAttributes(targetFilePath, attributes & ~FileAttributes.ReadOnly);
                }
            }
        }

        /// <summary>
        /// Maps a source path under the project folder to the deploy folder. Example: project
        /// folder c:\web, file c:\web\css\a.css and deploy folder d:\site give d:\site\css\a.css. A
        /// deploy folder starting with "." is resolved against the Sitecore project folder.
        /// </summary>
        private string GetTargetFilePath(string changedFile)
        {
            var projectPath = _watchedProjectInfo.Project.FileName;
            var webSitePath = Path.GetDirectoryName(projectPath);

            string deployFolder = _sitecoreProject.CurrentConfig.GetPropertyValue("SitecoreDeployFolder");
            if (deployFolder.StartsWith("."))
            {
                deployFolder = Path.Combine(_sitecoreProject.ProjectFolder, deployFolder);
            }

            // Requires changedFile to lie under the project folder; only the length of that prefix
            // is used, so a lowercased path still maps correctly.
            var relativeFilePath = changedFile.Substring(webSitePath.Length + 1);
            var targetFilePath = Path.Combine(deployFolder, relativeFilePath);
            // GetFullPath collapses the ".." segments that a relative deploy folder can bring in.
            var normalizedTargetPathName = Path.GetFullPath(targetFilePath);
            return normalizedTargetPathName;
        }

        private bool IsContentItem(ProjectItem projectItem)
        {
            return projectItem != null && IsProjectItemAContentItem(projectItem);
        }

        /// <summary>
        /// True only for the child item that is the transform for the active configuration: the
        /// item must end in .config and be the exact item GetTransformProjectItem returns for its
        /// parent.
        /// </summary>
        private bool IsTransformationConfig(ProjectItem projectItem)
        {
            if (projectItem != null)
            {
                var lowerName = projectItem.Name.ToLower();
                if (lowerName.EndsWith(".config"))
                {
                    var parentProjectItem = projectItem.Collection.Parent as ProjectItem;
                    if (parentProjectItem != null)
                    {
                        var transformProjectItem = GetTransformProjectItem(parentProjectItem);
                        if (transformProjectItem == projectItem)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when a .config item has a child transform for the active configuration whose
        /// IsDependentFile property is the boolean true. Any other value, or a missing property,
        /// gives false.
        /// </summary>
        private bool IsTransformableConfig(ProjectItem projectItem)
        {
            if (projectItem != null)
            {
                var lowerName = projectItem.Name.ToLower();
                if (lowerName.EndsWith(".config"))
                {
                    var transformProjectItem = GetTransformProjectItem(projectItem);
                    if (transformProjectItem != null)
                    {
                        foreach (Property prop in transformProjectItem.Properties)
                        {
                            if (prop.Name == "IsDependentFile")
                            {
                                var value = prop.Value;
                                if (value is bool && (bool)value)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the expected transform name by cutting the trailing "config" and appending the
        /// configuration name. Example: web.config with Debug active gives "web." + "Debug" +
        /// ".config", compared lowercased as web.debug.config. Only direct children are searched.
        /// </summary>
        private ProjectItem GetTransformProjectItem(ProjectItem projectItem)
        {
            var lowerName = projectItem.Name.ToLower();
            var project = projectItem.ContainingProject;
            if (project != null)
            {
                var configManager = project.ConfigurationManager;
                if (configManager != null)
                {
                    var activeConfig = configManager.ActiveConfiguration;
                    if (activeConfig != null)
                    {
                        var configName = activeConfig.ConfigurationName;
                        var transformName = (lowerName.Substring(0, lowerName.Length - 6) + configName + ".config").ToLower();
                        foreach (ProjectItem subItem in projectItem.ProjectItems)
                        {
                            if (subItem.Name.ToLower() == transformName)
                            {
                                return subItem;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The first property named ItemType decides; an item with no such property counts as not
        /// content.
        /// </summary>
        private bool IsProjectItemAContentItem(ProjectItem projectItem)
        {
            foreach (Property prop in projectItem.Properties)
            {
                if (prop.Name == "ItemType")
                {
                    return prop.Value.ToString() == "Content";
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first, case-insensitive match on each item's first file name. An item whose
        /// FileNames throws a COMException is skipped together with all its children, since the
        /// continue also skips the recursive call.
        /// </summary>
        private ProjectItem GetProjectItem(string filePath, ProjectItems projectItems)
        {
            foreach (ProjectItem projectItem in projectItems)
            {
                var projectItemFileName = string.Empty;
                try
                {
                    projectItemFileName = projectItem.FileNames[0];
                }
                catch (COMException)
                {
                    continue;
                }

                if (projectItemFileName.ToLower() == filePath.ToLower())
                {
                    return projectItem;
                }

                var childProjectItem = GetProjectItem(filePath, projectItem.ProjectItems);
                if (childProjectItem != null)
                {
                    return childProjectItem;
                }
            }

            return null;
        }

        private void InitFileWatcher()
        {
            // This directory seems to be where the CSharp project system watches for changes
            _fsWatcher = new FileSystemWatcher(Path.GetDirectoryName(_projectPath));
            // Subdirectories are included so content anywhere under the project folder is seen.
            // Created events aren't subscribed; new files are picked up by the Changed events that
            // follow writes.
            _fsWatcher.IncludeSubdirectories = true;
            _fsWatcher.EnableRaisingEvents = true;
            _fsWatcher.Deleted += fsWatcher_EventHandler;
            _fsWatcher.Changed += fsWatcher_EventHandler;
            _fsWatcher.Renamed += fsWatcher_Renamed;
        }

        /// <summary>
        /// Runs on a watcher thread. Unlike the change handler, an existing entry with the same new
        /// path is kept, so a second rename to that path is dropped while the first is still
        /// pending.
        /// </summary>
        private void fsWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            if (_watchedProjectInfo == null)
            {
                return;
            }

            lock (_changedFilesLock)
            {
                // A rename whose new name extends the old one and ends in .tmp is ignored, for
                // example a.css renamed to a.css~1.tmp.
                if (e.FullPath.ToLower().StartsWith(e.OldFullPath.ToLower()) && e.FullPath.ToLower().EndsWith(".tmp"))
                {
                    // skip this event
                    return;
                }

                var fileEventArgs = new FileChangeEvent()
                                        {
                                            ChangeType = e.ChangeType,
                                            OldFilePath = e.OldFullPath,
                                            FilePath = e.FullPath,
                                        };

                if (!_changedFiles.Contains(fileEventArgs))
                {
                    _changedFiles.Add(fileEventArgs);
                    _newChangedFilesEvent.Set();
                }
            }
        }

        /// <summary>
        /// Runs on a watcher thread for Changed and Deleted. An equal pending entry is removed and
        /// the new instance added, so an event that arrives while the worker is processing counts
        /// as new and is handled again.
        /// </summary>
        private void fsWatcher_EventHandler(object sender, FileSystemEventArgs e)
        {
            if (_watchedProjectInfo == null)
            {
                return;
            }

            lock (_changedFilesLock)
            {
                var fileEventArgs = new FileChangeEvent()
                                        {
                                            ChangeType = e.ChangeType,
                                            FilePath = e.FullPath,
                                        };

                if (_changedFiles.Contains(fileEventArgs))
                {
                    _changedFiles.Remove(fileEventArgs);
                }

                _changedFiles.Add(fileEventArgs);
                _newChangedFilesEvent.Set();
            }
        }

        /// <summary>
        /// Disposes the watcher first so no new events queue. It then sets the abort flag and
        /// signals the event so a worker blocked in WaitOne wakes, sees the flag and exits, and
        /// finally waits for the worker to finish. Must not be called on the UI thread while the
        /// worker is waiting on a UI dispatch, or the Join can't return.
        /// </summary>
        internal void Shutdown()
        {
            if (_fsWatcher != null)
            {
                _fsWatcher.Dispose();
                _fsWatcher = null;
            }

            _abortFileUpdates = true;
            _newChangedFilesEvent.Set();
            _loadUnloadListener.ProjectUnloading -= LoadUnloadListener_ProjectUnloading;
            _loadUnloadListener.ProjectLoaded -= _loadUnloadListener_ProjectLoaded;
            if (_fileUpdateWorkerThread != null)
            {
                _fileUpdateWorkerThread.Join();
            }

            ExtensibilitySupport.WriteMessageToOutputWindow("Stopped autocopy content changes for {0}", _projectPath);
        }

        /// <summary>
        /// A queued file system event. OldFilePath is set only for renames.
        /// </summary>
        private class FileChangeEvent
        {
            public string FilePath { get; set; }
            public string OldFilePath { get; set; }
            public WatcherChangeTypes ChangeType { get; set; }
        }

        /// <summary>
        /// Equality ignores OldFilePath, and the hash uses the same two fields so it stays
        /// consistent with Equals. FilePath must not be null.
        /// </summary>
        private class FileChangeEventEqualityComparer : EqualityComparer<FileChangeEvent>
        {
            public override bool Equals(FileChangeEvent x, FileChangeEvent y)
            {
                return x.ChangeType == y.ChangeType && x.FilePath == y.FilePath;
            }

            public override int GetHashCode(FileChangeEvent obj)
            {
                return obj.FilePath.GetHashCode() ^ obj.ChangeType.GetHashCode();
            }
        }

        /// <summary>
        /// Turns solution hierarchy load and unload callbacks into events that carry the EnvDTE
        /// Project as sender, which the listeners match by FullName.
        /// </summary>
        private class ProjectLoadUnloadListener : SolutionListener
        {
            private SitecoreProjectPackage _package;
            public event EventHandler ProjectUnloading;
            public event EventHandler ProjectLoaded;

            internal ProjectLoadUnloadListener(System.IServiceProvider serviceProvider)
                : base(serviceProvider)
            {
                _package = serviceProvider as SitecoreProjectPackage;
            }

            public override int OnAfterLoadProject(IVsHierarchy stubHierarchy, IVsHierarchy realHierarchy)
            {
                object project = null;
                // Reads the root automation object of the loaded hierarchy. A failing HRESULT is
                // thrown, and a hierarchy whose object isn't an EnvDTE Project raises no event.
                ErrorHandler.ThrowOnFailure(realHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project));
                var typedProject = project as Project;
                if (typedProject != null)
                {
                    var eventListeners = ProjectLoaded;
                    if (eventListeners != null)
                    {
                        eventListeners(typedProject, new EventArgs());
                    }
                }

                // Returns 0, which is S_OK, so loading continues.
                return 0;
            }

            /// <summary>
            /// Fires before the unload so the project can still be read while listeners compare its
            /// FullName.
            /// </summary>
            public override int OnBeforeUnloadProject(IVsHierarchy realHierarchy, IVsHierarchy rtubHierarchy)
            {
                object project = null;
                ErrorHandler.ThrowOnFailure(realHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project));
                var typedProject = project as Project;
                if (typedProject != null)
                {
                    var eventListeners = ProjectUnloading;
                    if (eventListeners != null)
                    {
                        eventListeners(typedProject, new EventArgs());
                    }
                }

                return 0;
            }
        }
    }
}
