/*
 * Mirrors edits to a project's content files into a deploy folder as they happen on disk.
 * FileSystemWatcher callbacks queue FileChangeEvent records into a shared set under a lock and
 * signal an AutoResetEvent. A dedicated worker thread drains that set and hands each event to the
 * UI thread, which finds the project item and copies, transforms, moves or deletes the deployed
 * copy. Lowercase caches of known content files and folders let deletions and renames be matched
 * after the source is gone. The static load/unload listener must be created by
 * InitSolutionListener before any instance is constructed, and Shutdown stops the watcher, wakes
 * the worker and joins it.
 */
using EnvDTE;

using EnvDTE80;

using SollaRo.SitecoreProject.VSIP.Utils;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Thread = System.Threading.Thread;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
  internal class AutoCopyChangedContentFileListener
  {
    /// <summary>
    /// Two events are equal when their change type and path match; OldFilePath is ignored, so
    /// repeated notifications for one file collapse into a single queued entry. The path comparison
    /// is ordinal and case-sensitive.
    /// </summary>
    private class FileChangeEventEqualityComparer : EqualityComparer<FileChangeEvent>
    {
      public override bool Equals(FileChangeEvent x, FileChangeEvent y)
      {
        return x.ChangeType == y.ChangeType && x.FilePath == y.FilePath;
      }

      public override int GetHashCode(FileChangeEvent obj)
      {
        // Hashes only the two fields Equals compares, so equal events always land in the same
        // bucket.
        return obj.FilePath.GetHashCode() ^ obj.ChangeType.GetHashCode();
      }
    }

    /// <summary>
    /// OldFilePath is filled only for Renamed events.
    /// </summary>
    private class FileChangeEvent
    {
      public string FilePath { get; set; }

      public string OldFilePath { get; set; }

      public WatcherChangeTypes ChangeType { get; set; }
    }

    private string _projectPath;
    private SitecoreProjectNode _sitecoreProject;
    private FileSystemWatcher _fsWatcher;
    /// <summary>
    /// Pending events, written by watcher callbacks and drained by the worker thread; every access
    /// goes through _changedFilesLock.
    /// </summary>
    private readonly HashSet<FileChangeEvent> _changedFiles = new HashSet<FileChangeEvent>(new FileChangeEventEqualityComparer());
    /// <summary>
    /// Wakes the worker when an event is queued, and again from Shutdown so the worker can see the
    /// abort flag.
    /// </summary>
    private readonly AutoResetEvent _newChangedFilesEvent = new AutoResetEvent(false);
    private readonly object _changedFilesLock = new object();
    private Thread _fileUpdateWorkerThread;
    private bool _abortFileUpdates;
    /// <summary>
    /// Lowercase full paths of items whose ItemType is Content; deletes and renames act on the
    /// deployed copy only for paths found here.
    /// </summary>
    private readonly HashSet<string> _knownContentFiles = new HashSet<string>();
    /// <summary>
    /// Lowercase folders that hold content files, plus each ancestor up to the project folder; lets
    /// a deleted or renamed folder be recognised once it no longer exists.
    /// </summary>
    private readonly HashSet<string> _knownFolders = new HashSet<string>();
    /// <summary>
    /// Null while the project is unloaded or not yet found; watcher events are dropped and queued
    /// events discarded while it is null.
    /// </summary>
    private ProjectInfo _watchedProjectInfo;
    private Guid _projectId;
    /// <summary>
    /// Shared by all instances; InitSolutionListener assigns it and every constructor subscribes to
    /// it.
    /// </summary>
    private static ProjectLoadUnloadListener _loadUnloadListener;

    /// <summary>
    /// Must run before the first constructor call, which subscribes to this listener and would
    /// throw NullReferenceException while it is null.
    /// </summary>
    public static SolutionListener InitSolutionListener(SitecoreProjectPackage package)
    {
      _loadUnloadListener = new ProjectLoadUnloadListener(package);
      return _loadUnloadListener;
    }

    public AutoCopyChangedContentFileListener(Guid projectId, string projectPath, SitecoreProjectNode sitecoreProject)
    {
      _projectId = projectId;
      _projectPath = new Uri(projectPath).LocalPath;

      _sitecoreProject = sitecoreProject;

      ExtensibilitySupport.WriteMessageToOutputWindow("{1:T}: Start autocopy content changes for {0}", _projectPath, DateTime.Now);
      // The watcher starts before the project lookup, so events raised in between are dropped by
      // the null check in the handlers. Collecting known items needs _watchedProjectInfo, so it
      // comes after FindWatchedProjectInfo.
      InitFileWatcher();
      FindWatchedProjectInfo();
      StartFileUpdateWorker();
      CollectKnownItemsInProject();

      _loadUnloadListener.ProjectUnloading += LoadUnloadListener_ProjectUnloading;
      _loadUnloadListener.ProjectLoaded += _loadUnloadListener_ProjectLoaded;
    }


    /// <summary>
    /// Re-attaches to the project when it is reloaded, matched by full path, and only when no
    /// project is currently attached; the caches are then rebuilt from the reloaded items.
    /// </summary>
    private void _loadUnloadListener_ProjectLoaded(object sender, EventArgs e)
    {
      var project = sender as Project;

      if (project != null && project.FullName == _projectPath && _watchedProjectInfo == null)
      {
        _watchedProjectInfo = new ProjectInfo
        {
          Project = project,
          ProjectId = _projectId,
          Type = Guid.Parse(project.Kind),
          UniqueName = project.UniqueName
        };
        CollectKnownItemsInProject();
      }
    }


    /// <summary>
    /// Detaching makes the handlers ignore new events and the worker discard queued ones until the
    /// project is loaded again.
    /// </summary>
    private void LoadUnloadListener_ProjectUnloading(object sender, EventArgs e)
    {
      var project = sender as Project;

      if (project != null && project.FullName == _projectPath)
      {
        _watchedProjectInfo = null;
      }
    }

    /// <summary>
    /// The old watcher is always disposed. An empty path leaves no watcher and a null project path;
    /// otherwise the watcher, project lookup and caches are rebuilt for the new location.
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
      else _projectPath = null;
    }

    /// <summary>
    /// Tries up to 10 times, sleeping 5 seconds after each TimeoutException; after ten timeouts
    /// _watchedProjectInfo keeps its previous value. When no web project has a matching id,
    /// FirstOrDefault yields a default pair whose Value is null, so the field becomes null.
    /// </summary>
    private void FindWatchedProjectInfo()
    {
      var count = 0;
      while (count != 10)
      {
        try
        {

          Support.DispatchToUIThread(() =>
          {
            //get our known projects
            _watchedProjectInfo =
              (from kvp in (from kvp in Support.GetWebProjects(true) where kvp.Value.ProjectId == _projectId select kvp) select kvp)
              .FirstOrDefault()
              .Value;
          });

          break;

        }
        catch (TimeoutException)
        {
          //found it locked by an editor or something else.
          Thread.Sleep(5000);
          count++;
        }
      }
    }

    private void CollectKnownItemsInProject()
    {
      // Only the file cache is cleared here; _knownFolders keeps earlier entries.
      _knownContentFiles.Clear();
      if (_watchedProjectInfo != null)
        CollectKnownItemsInProject(_watchedProjectInfo.Project.ProjectItems, _watchedProjectInfo.Project.FileName);
    }

    /// <summary>
    /// Depth-first walk over every item, recursing into children of non-content items too, so
    /// content nested under any node is collected.
    /// </summary>
    private void CollectKnownItemsInProject(ProjectItems projectItems, string projectPath)
    {
      foreach (ProjectItem eachProjectItem in projectItems)
      {
        if (IsProjectItemAContentItem(eachProjectItem))
        {
          var collectedFilePath = eachProjectItem.FileNames[0];
          _knownContentFiles.Add(collectedFilePath.ToLower());

          var collectedFileFolderName = Path.GetDirectoryName(collectedFilePath).ToLower();
          // E.g. project C:\src\Site\Site.csproj and file C:\src\Site\App\View.ascx record
          // "c:\src\site\app" and then "c:\src\site".
          AddDirectoryPaths(Path.GetDirectoryName(projectPath).ToLower(), collectedFileFolderName.ToLower());
        }
        CollectKnownItemsInProject(eachProjectItem.ProjectItems, projectPath);
      }
    }

    /// <summary>
    /// Climbs parent folders, adding each one, until it reaches a folder already known or the
    /// project folder, whichever comes first.
    /// </summary>
    private void AddDirectoryPaths(string projectPath, string directoryPath)
    {
      if (_knownFolders.Contains(directoryPath))
        return;

      _knownFolders.Add(directoryPath);

      if (directoryPath == projectPath)
        return;

      AddDirectoryPaths(projectPath, Path.GetDirectoryName(directoryPath));
    }

    private void StartFileUpdateWorker()
    {
      _fileUpdateWorkerThread = new Thread(FileUpdateWorker);
      _fileUpdateWorkerThread.Start();
    }

    /// <summary>
    /// Runs until Shutdown sets _abortFileUpdates. Each round snapshots the queue, processes the
    /// snapshot, then removes exactly those objects by reference; an event re-queued meanwhile is a
    /// new object, so it survives for the next round.
    /// </summary>
    private void FileUpdateWorker(object param)
    {
      var retryCount = 0;
      try
      {
        while (!_abortFileUpdates)
        {
          // Short pause so a burst of watcher notifications can collect before the queue is read.
          Thread.Sleep(100);
          try
          {
            while (true)
            {
              //process deletions & updates
              var changedFiles = new List<FileChangeEvent>();
              lock (_changedFilesLock)
              {
                // An empty queue ends the inner loop, and the worker then blocks on the
                // AutoResetEvent.
                if (!_changedFiles.Any()) break;
                changedFiles.AddRange(_changedFiles);
              }


              // With no project attached, the snapshot is dropped without touching any files.
              if(_watchedProjectInfo == null)
              {
                lock (_changedFilesLock)
                {
                  _changedFiles.RemoveWhere(e => changedFiles.Any(f => ReferenceEquals(e, f)));
                }
                continue;
              }


              foreach (var changedFileEvent in changedFiles)
              {
                if (changedFileEvent.ChangeType == WatcherChangeTypes.Changed)
                {
                  // Project items are read on the UI thread through Support.DispatchToUIThread. A
                  // transformable config is written transformed, a changed transform file
                  // re-transforms its parent, any other content item is copied as is, and
                  // non-content files are ignored.
                  Support.DispatchToUIThread(() =>
                  {
                    var changedFile = changedFileEvent.FilePath;
                    var projectItem = GetProjectItem(changedFile, _watchedProjectInfo.Project.ProjectItems);

                    if (IsContentItem(projectItem))
                    {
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
                        UpdateChangedFile(changedFile);
                      }
                    }
                  });

                }

                else if (changedFileEvent.ChangeType == WatcherChangeTypes.Deleted)
                {
                  Support.DispatchToUIThread(() =>
                  {
                    //handle deleted file
                    if (_knownContentFiles.Contains(changedFileEvent.FilePath.ToLower()))
                    {
                      try
                      {
                        var targetFilePath = GetTargetFilePath(changedFileEvent.FilePath);
                        RemoveReadonlyAttribute(targetFilePath);
                        File.Delete(targetFilePath);
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncDeleteComplete, changedFileEvent.FilePath);
                        _knownContentFiles.Remove(changedFileEvent.FilePath.ToLower());
                      }
                      catch (Exception ex)
                      {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                        ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                        //eat it.
                      }
                    }

                    if (_knownFolders.Contains(changedFileEvent.FilePath.ToLower()))
                    {
                      //folder was deleted
                      try
                      {
                        var folderPath = changedFileEvent.FilePath.ToLower();
                        _knownFolders.Remove(folderPath);

                        // The trailing separator keeps "c:\site\app" from matching files in
                        // "c:\site\apple". ToList copies the matches because the set is changed
                        // inside the loop.
                        foreach (var eachContentFile in _knownContentFiles.Where(f => f.StartsWith(folderPath + Path.DirectorySeparatorChar)).ToList())
                        {
                          var targetFilePath = GetTargetFilePath(eachContentFile);
                          RemoveReadonlyAttribute(targetFilePath);
                          File.Delete(targetFilePath);
                          ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncDeleteComplete, targetFilePath);
                          _knownContentFiles.Remove(eachContentFile);
                        }
                      }
                      catch (Exception ex)
                      {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                        ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                        //eat it.
                      }
                    }
                  });

                }

                else if (changedFileEvent.ChangeType == WatcherChangeTypes.Renamed)
                {
                  Support.DispatchToUIThread(() =>
                  {
                    var changedFile = changedFileEvent.FilePath;
                    var projectItem = GetProjectItem(changedFile, _watchedProjectInfo.Project.ProjectItems);

                    //handle renamed
                    if (_knownContentFiles.Contains(changedFileEvent.OldFilePath.ToLower()))
                    {
                      try
                      {
                        var targetFilePath = GetTargetFilePath(changedFileEvent.OldFilePath);
                        var newFilePath = GetTargetFilePath(changedFileEvent.FilePath);
                        File.Move(targetFilePath, newFilePath);
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncRenameComplete, changedFileEvent.OldFilePath, changedFileEvent.FilePath);
                        _knownContentFiles.Remove(changedFileEvent.OldFilePath.ToLower());
                        _knownContentFiles.Add(changedFileEvent.FilePath.ToLower());
                      }
                      catch (Exception ex)
                      {
                        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                        ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                        //eat it.
                      }
                    }
                    else if (IsContentItem(projectItem))
                    {
                      //this is a moved file
                      UpdateChangedFile(changedFileEvent.FilePath);
                    }

                    // Folder rename: each known file under the old folder is moved to the same
                    // relative spot under the new one, e.g. old "c:\site\app", new "C:\site\App2",
                    // file "c:\site\app\a.ascx" gives "C:\site\App2\a.ascx".
                    var oldFolderPathKey = changedFileEvent.OldFilePath.ToLower();
                    if (_knownFolders.Contains(oldFolderPathKey))
                    {
                      _knownFolders.Remove(oldFolderPathKey);
                      _knownFolders.Add(changedFileEvent.FilePath.ToLower());

                      foreach (var eachContentFile in _knownContentFiles.Where(f => f.StartsWith(oldFolderPathKey + Path.DirectorySeparatorChar)).ToList())
                      {
                        try
                        {
                          var newContentFilePath = Path.Combine(changedFileEvent.FilePath, eachContentFile.Substring(oldFolderPathKey.Length + 1));
                          var targetFilePath = GetTargetFilePath(newContentFilePath);
                          var newDirectoryName = Path.GetDirectoryName(targetFilePath);
                          if (!Directory.Exists(newDirectoryName))
                            Directory.CreateDirectory(newDirectoryName);
                          File.Move(GetTargetFilePath(eachContentFile), targetFilePath);
                          _knownContentFiles.Remove(eachContentFile);
                          _knownContentFiles.Add(newContentFilePath.ToLower());
                        }
                        catch (Exception ex)
                        {
                          ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
                          ExtensibilitySupport.WriteMessageToOutputWindow(ex.Message);
                          //eat it.
                        }
                      }
                    }
                  });

                }
              }

              // Consecutive COM failures are counted only until a round completes.
              retryCount = 0;

              lock (_changedFilesLock)
              {
                //remove the ones we just processed (AFTER we process them)
                _changedFiles.RemoveWhere(e => changedFiles.Any(f => ReferenceEquals(e, f)));
              }
            }

            // Blocks until a watcher callback or Shutdown sets the event.
            _newChangedFilesEvent.WaitOne();
          }
          catch (COMException)
          {
            // The post-increment compares the old value, so ten failures are retried 2 seconds
            // apart and the eleventh rethrows to the outer handler, which ends the worker.
            if (retryCount++ == 10) throw;
            Thread.Sleep(2000);
          }
        }
      }
      catch (Exception ex)
      {
        ExtensibilitySupport.WriteMessageToOutputWindow("AutoCopyFileUpdateWorker failed");
        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        // Clearing the reference makes Shutdown skip the Join on a worker that has already ended.
        _fileUpdateWorkerThread = null;
      }
    }

    /// <summary>
    /// A changed transform file is applied by re-transforming the base config that contains it.
    /// </summary>
    private void UpdateConfigWithTransformConfig(ProjectItem projectItem)
    {
      var containingConfigProjectItem = projectItem.Collection.Parent as ProjectItem;
      UpdateConfigWithTransformableConfig(containingConfigProjectItem);
    }

    /// <summary>
    /// Falls back to a plain copy when there is no transform for the active configuration, when the
    /// engine cannot transform, or when the transform throws.
    /// </summary>
    private void UpdateConfigWithTransformableConfig(ProjectItem projectItem)
    {
      var changedFile = projectItem.FileNames[0];
      var transformProjectItem = GetTransformProjectItem(projectItem);
      if (transformProjectItem != null)
      {
        var transformFile = transformProjectItem.FileNames[0];
        AddFileToKnownFileCache(changedFile);

        var transformEngine = new ConfigTransformEngineWrapper(_sitecoreProject);
        if (transformEngine.CanTransform())
        {
          try
          {
            var targetFilePath = GetTargetFilePath(changedFile);
            var dirPath = Path.GetDirectoryName(targetFilePath);

            if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);

            // Cleared first so the transformed output can overwrite a read-only deployed file.
            RemoveReadonlyAttribute(targetFilePath);
            transformEngine.OpenSourceFile(changedFile);
            transformEngine.OpenTransformFile(transformFile);
            transformEngine.WriteTransformedFile(targetFilePath);
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncTransformUpdateComplete, changedFile, transformFile);
          }
          catch (Exception ex)
          {
            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            //eat it.
            UpdateChangedFile(changedFile);
            return;
          }
        }
        else UpdateChangedFile(changedFile);
      }
      else UpdateChangedFile(changedFile);
    }

    /// <summary>
    /// The read-only flag is cleared before the overwriting copy and again afterwards, because the
    /// copy can take a read-only flag over from the source.
    /// </summary>
    private void UpdateChangedFile(string changedFile)
    {
      AddFileToKnownFileCache(changedFile);

      try
      {
        var targetFilePath = GetTargetFilePath(changedFile);
        var dirPath = Path.GetDirectoryName(targetFilePath);
        if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);

        RemoveReadonlyAttribute(targetFilePath);
        File.Copy(changedFile, targetFilePath, true);
        RemoveReadonlyAttribute(targetFilePath);
        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncUpdateComplete, changedFile);
      }
      catch (Exception ex)
      {
        ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        //eat it.
      }
    }

    /// <summary>
    /// Caches the lowercase file path and its folders, so later deletes and renames of a newly
    /// copied file are also mirrored.
    /// </summary>
    private void AddFileToKnownFileCache(string changedFile)
    {
      var fileKey = changedFile.ToLower();
      if (!_knownContentFiles.Contains(fileKey))
        _knownContentFiles.Add(fileKey);

      var folderPath = Path.GetDirectoryName(changedFile).ToLower();
      if (!_knownFolders.Contains(folderPath))
        AddDirectoryPaths(Path.GetDirectoryName(_watchedProjectInfo.Project.FileName).ToLower(), folderPath);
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
    /// Cuts the project folder plus one separator off the path and puts the rest under
    /// SitecoreDeployFolder. A value starting with "." is resolved against the project folder. E.g.
    /// C:\src\Site\layouts\a.ascx with deploy folder "..\web" gives C:\src\web\layouts\a.ascx. Only
    /// the prefix length is used, so lowercase cache keys map the same way.
    /// </summary>
    private string GetTargetFilePath(string changedFile)
    {
      var solutionFolderPath = Path.GetDirectoryName(_watchedProjectInfo.Project.FileName);
      var relativeChangedFile = changedFile.Substring(solutionFolderPath.Length + 1);
      var deployFolderPath = _sitecoreProject.CurrentConfig.GetPropertyValue("SitecoreDeployFolder");
      if (deployFolderPath.StartsWith(".")) deployFolderPath = Path.Combine(_sitecoreProject.ProjectFolder, deployFolderPath);
      return Path.GetFullPath(Path.Combine(deployFolderPath, relativeChangedFile));
    }

    private bool IsContentItem(ProjectItem projectItem)
    {
      return projectItem != null && IsProjectItemAContentItem(projectItem);
    }

    /// <summary>
    /// True when the item is a .config whose parent item names it as the transform for the active
    /// configuration.
    /// </summary>
    private bool IsTransformationConfig(ProjectItem projectItem)
    {
      if (projectItem != null && projectItem.Name.ToLower().EndsWith(".config"))
      {
        var containingProjectItem = projectItem.Collection.Parent as ProjectItem;
        if (containingProjectItem != null)
        {
          var transformProjectItem = GetTransformProjectItem(containingProjectItem);
          if (transformProjectItem == projectItem) return true;
        }
      }

      return false;
    }

    /// <summary>
    /// True when the .config has a transform child for the active configuration whose
    /// IsDependentFile property is boolean true.
    /// </summary>
    private bool IsTransformableConfig(ProjectItem projectItem)
    {
      if (projectItem != null && projectItem.Name.ToLower().EndsWith(".config"))
      {
        var transformProjectItem = GetTransformProjectItem(projectItem);
        if (transformProjectItem != null)
        {
          foreach (Property eachProperty in transformProjectItem.Properties)
          {
            if (eachProperty.Name == "IsDependentFile")
            {
              var value = eachProperty.Value;
              if (value is bool)
              {
                if ((bool)value) return true;
              }
            }
          }
        }
      }

      return false;
    }

    private ProjectItem GetTransformProjectItem(ProjectItem projectItem)
    {
      var projectItemName = projectItem.Name.ToLower();
      var containingProject = projectItem.ContainingProject;
      if (containingProject != null)
      {
        var projectConfigurationManager = containingProject.ConfigurationManager;

        if (projectConfigurationManager != null)
        {
          var projectActiveConfiguration = projectConfigurationManager.ActiveConfiguration;

          if (projectActiveConfiguration != null)
          {
            var configurationName = projectActiveConfiguration.ConfigurationName;
            // Removing 6 characters keeps the dot: "web.config" with configuration "Release" gives
            // "web.release.config".
            var transformFilename = (projectItemName.Substring(0, projectItemName.Length - 6) + configurationName + ".config").ToLower();
            foreach (ProjectItem eachProjectItem in projectItem.ProjectItems)
            {
              if (eachProjectItem.Name.ToLower() == transformFilename)
                return eachProjectItem;
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// The first ItemType property decides; an item without one is not content.
    /// </summary>
    private bool IsProjectItemAContentItem(ProjectItem projectItem)
    {
      foreach (Property eachProperty in projectItem.Properties)
      {
        if (eachProperty.Name == "ItemType")
        {
          if (eachProperty.Value.ToString() == "Content")
            return true;

          return false;
        }
      }
      return false;

    }

    /// <summary>
    /// Depth-first, case-insensitive search by file path. An item whose FileNames throws
    /// COMException is skipped along with its children.
    /// </summary>
    private ProjectItem GetProjectItem(string filePath, ProjectItems projectItems)
    {
      foreach (ProjectItem eachProjectItem in projectItems)
      {
        var eachFilePath = string.Empty;
        try
        {
          eachFilePath = eachProjectItem.FileNames[0];
        }
        catch (COMException)
        {
          continue;
        }

        if (eachFilePath.ToLower() == filePath.ToLower())
          return eachProjectItem;

        var result = GetProjectItem(filePath, eachProjectItem.ProjectItems);
        if (result != null)
          return result;
      }

      return null;
    }

    /// <summary>
    /// Watches the project's folder and all subfolders. Deleted and Changed share one handler,
    /// while renames go to their own handler to keep the old path.
    /// </summary>
    private void InitFileWatcher()
    {
      _fsWatcher = new FileSystemWatcher(Path.GetDirectoryName(_projectPath));
      _fsWatcher.IncludeSubdirectories = true;
      _fsWatcher.EnableRaisingEvents = true;

      _fsWatcher.Deleted   += fsWatcher_EventHandler;
      _fsWatcher.Changed   += fsWatcher_EventHandler;
      _fsWatcher.Renamed   += fsWatcher_Renamed;
    }

    /// <summary>
    /// Renames whose new path extends the old one and ends in ".tmp" are dropped. An equal rename
    /// already queued is kept as is rather than replaced.
    /// </summary>
    private void fsWatcher_Renamed(object sender, RenamedEventArgs e)
    {
      if (_watchedProjectInfo == null)
        return;        

      lock (_changedFilesLock)
      {
        if (e.FullPath.ToLower().StartsWith(e.OldFullPath.ToLower()) && e.FullPath.ToLower().EndsWith(".tmp"))
          return;//ignore .tmp folders/renames int copy folders - we handle them

        var changedFileEvent = new FileChangeEvent
        {
          ChangeType = e.ChangeType,
          OldFilePath = e.OldFullPath,
          FilePath = e.FullPath,
        };
        if (!_changedFiles.Contains(changedFileEvent))
        {
          _changedFiles.Add(changedFileEvent);
          _newChangedFilesEvent.Set();
        }

      }
    }

    private void fsWatcher_EventHandler(object sender, FileSystemEventArgs e)
    {
      if (_watchedProjectInfo == null)
        return;
      lock (_changedFilesLock)
      {
        var changedFileEvent = new FileChangeEvent
        {
          ChangeType = e.ChangeType,
          FilePath = e.FullPath,
        };
        // Removing and re-adding swaps an equal pending event for a new object, so the worker's
        // reference-based cleanup of an older snapshot leaves this change queued.
        _changedFiles.Remove(changedFileEvent);
        _changedFiles.Add(changedFileEvent);
        _newChangedFilesEvent.Set();
      }
    }

    /// <summary>
    /// The watcher is disposed first so no new events arrive. The abort flag is set before the
    /// signal, so the woken worker exits its loop, and Join waits for a round in progress to
    /// finish.
    /// </summary>
    internal void Shutdown()
    {
      if(_fsWatcher != null)
      {
        _fsWatcher.Dispose();
        _fsWatcher = null;
      }

      _abortFileUpdates = true;
      _newChangedFilesEvent.Set();

      _loadUnloadListener.ProjectUnloading -= LoadUnloadListener_ProjectUnloading;
      _loadUnloadListener.ProjectLoaded -= _loadUnloadListener_ProjectLoaded;

      if (_fileUpdateWorkerThread != null)
        _fileUpdateWorkerThread.Join();

      ExtensibilitySupport.WriteMessageToOutputWindow("Stopped autocopy content changes for {0}", _projectPath);
    }

    /// <summary>
    /// Turns solution load and unload callbacks into ProjectLoaded and ProjectUnloading events
    /// whose sender is the DTE Project.
    /// </summary>
    private class ProjectLoadUnloadListener : SolutionListener
    {
      private SitecoreProjectPackage _package;
      
      public event EventHandler ProjectUnloading;
      public event EventHandler ProjectLoaded;

      internal ProjectLoadUnloadListener(IServiceProvider serviceProvider)
        : base(serviceProvider)
      {
        _package = serviceProvider as SitecoreProjectPackage;
      }


      public override int OnAfterLoadProject(IVsHierarchy stubHierarchy, IVsHierarchy realHierarchy)
      {
        object extObject = null;
        // The root item's ExtObject is read as the automation Project; a failed HRESULT becomes an
        // exception.
        ErrorHandler.ThrowOnFailure(realHierarchy.GetProperty(unchecked((uint)VSConstants.VSITEMID.Root), (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject));
        var project = extObject as Project;
        if (project != null)
          ProjectLoaded?.Invoke(project, new EventArgs());

        return VSConstants.S_OK;
      }

      public override int OnBeforeUnloadProject(
        IVsHierarchy realHierarchy,
        IVsHierarchy rtubHierarchy)
      {
        object extObject = null;
        ErrorHandler.ThrowOnFailure(realHierarchy.GetProperty(unchecked((uint)VSConstants.VSITEMID.Root), (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject));
        var project = extObject as Project;
        if (project != null)
          ProjectUnloading?.Invoke(project, new EventArgs());
        return VSConstants.S_OK;
      }
    }

  }
}
