/*
 * Mirrors content-file edits from a project folder into the configured deployment folder. A
 * FileSystemWatcher's handlers queue deduplicated change events under a lock and signal a
 * background worker thread. The worker takes a snapshot of the queue, copies, deletes or moves the
 * matching targets, reports each action to the output window, and then removes the handled
 * entries. The known-file and known-folder sets hold lowercase full paths built from the project
 * items and kept up to date as actions succeed, so deletes and renames can still be mirrored after
 * the source is gone. Shutdown stops the watcher before it stops and joins the worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
	internal class AutoCopyChangedContentFileListener
	{
		private string _projectPath;
		private SitecoreProjectNode _sitecoreProject;
		private FileSystemWatcher _fsWatcher;
		Thread _fileUpdateWorkerThread;
		private bool _abortFileUpdates;
		private ProjectInfo _watchedProjectInfo;
		private Guid _projectId;
		/// <summary>
		/// Entries are equal when path and change type match, so repeated Changed events for a file
		/// that is already queued collapse into one entry; a rename's old path is not part of the
		/// key.
		/// </summary>
		private HashSet<FileChangeEvent> _changedFiles = new HashSet<FileChangeEvent>(new FileChangeEventEqualityComparer());
		/// <summary>
		/// Auto-reset, so each Set releases one WaitOne; both the watcher handlers and Shutdown use
		/// it to wake the worker.
		/// </summary>
		private AutoResetEvent _newChangedFilesEvent = new AutoResetEvent(false);
		private object _changedFilesLock = new object();
		private object _knownItemsLock = new object();
		/// <summary>
		/// Keys are lowercased full paths, so every lookup must lowercase too.
		/// </summary>
		private HashSet<string> _knownContentFiles = new HashSet<string>();
		private HashSet<string> _knownFolders = new HashSet<string>();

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

		private class FileChangeEvent
		{
			public string FilePath { get; set; }
			public string OldFilePath { get; set; }
			public WatcherChangeTypes ChangeType { get; set; }
		}

		public AutoCopyChangedContentFileListener(Guid projectId, string projectPath, SitecoreProjectNode sitecoreProject)
		{
			_projectId = projectId;
			// LocalPath turns a file URI into a plain path; the watcher observes this path's
			// parent directory.
			_projectPath = new Uri(projectPath).LocalPath;
			_sitecoreProject = sitecoreProject;
			InitFileWatcher();
			FindWatchedProjectInfo();
			StartFileUpdateWorker();
			// CollectKnownItemsInProject reads _watchedProjectInfo, so it must run after
			// FindWatchedProjectInfo.
			CollectKnownItemsInProject();
		}

		/// <summary>
		/// Rebuilds the watcher and known items for a new project; the worker thread keeps running.
		/// With an empty path the watcher stays disposed, so nothing more is queued.
		/// </summary>
		public void UpdateProjectPath(string newProjectPath, Guid newProjectId)
		{
			if (_fsWatcher != null)
			{
				_fsWatcher.Dispose();
				_fsWatcher = null;
			}

			if (!String.IsNullOrEmpty(newProjectPath))
			{
				_projectPath = new Uri(newProjectPath).LocalPath;
				_projectId = newProjectId;
				InitFileWatcher();
				FindWatchedProjectInfo();
				CollectKnownItemsInProject();
			}
			else
				_projectPath = null;
		}

		private void FindWatchedProjectInfo()
		{
			// Picks the web project whose ProjectId matches the one this listener was created for.
			_watchedProjectInfo = Support.GetWebProjects(true).Where(kvp => kvp.Value.ProjectId == _projectId).FirstOrDefault().Value;
		}

		private void CollectKnownItemsInProject()
		{
			lock (_knownItemsLock)
			{
				_knownContentFiles.Clear();

				CollectKnownItemsInProject(_watchedProjectInfo.Project.ProjectItems, _watchedProjectInfo.Project.FileName);
			}
		}

		/// <summary>
		/// Walks nested project items recursively; projectPath is the project file's path, and its
		/// directory bounds the folder walk.
		/// </summary>
		private void CollectKnownItemsInProject(ProjectItems projectItems, string projectPath)
		{
			string projectItemFilePath;
			string projectItemFolderPath;

			foreach (ProjectItem projectItem in projectItems)
			{
				if (IsProjectItemAContentItem(projectItem))
				{
					projectItemFilePath = projectItem.FileNames[0];

					_knownContentFiles.Add(projectItemFilePath.ToLower());

					projectItemFolderPath = Path.GetDirectoryName(projectItemFilePath).ToLower();

					// Example: for project c:\web\web.csproj and item c:\web\views\a\x.cshtml,
					// this adds c:\web\views\a, c:\web\views and c:\web.
					AddDirectoryPaths(Path.GetDirectoryName(projectPath).ToLower(), projectItemFolderPath.ToLower());
				}

				CollectKnownItemsInProject(projectItem.ProjectItems, projectPath);
			}
		}

		private void AddDirectoryPaths(string projectPath, string directoryPath)
		{
			// Stops early once a folder is known, because its ancestors were added when it was
			// added.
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

		private void FileUpdateWorker(object param)
		{
			var errCntr = 0;

			try
			{
				while (!_abortFileUpdates)
				{
					// The pause lets a burst of watcher events pile up into one batch.
					Thread.Sleep(100);

					try
					{
						while (true)
						{
							var changedFiles = new List<FileChangeEvent>();

							// Takes a snapshot under the lock and does the file work outside it,
							// so the watcher handlers are never blocked by I/O.
							lock (_changedFilesLock)
							{
								if (_changedFiles.Any() == false)
									break;

								changedFiles.AddRange(_changedFiles);
							}

							lock (_knownItemsLock)
							foreach (var changedFile in changedFiles)
							{
								if (changedFile.ChangeType == WatcherChangeTypes.Changed)
								{
									var changedFilePath = changedFile.FilePath;

									// Only files the project marks as Content are copied; other
									// changes in the folder are ignored.
									if (IsContentItem(changedFilePath, _watchedProjectInfo.Project.ProjectItems))
										UpdateChangedFile(changedFilePath);
								}
								else
								{
									if (changedFile.ChangeType == WatcherChangeTypes.Deleted)
									{
										if (_knownContentFiles.Contains(changedFile.FilePath.ToLower()))
										{
											try
											{
												var targetFilePath = GetTargetFilePath(changedFile.FilePath);

												RemoveReadonlyAttribute(targetFilePath);

												File.Delete(targetFilePath);

												ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncDeleteComplete, changedFile.FilePath);

												_knownContentFiles.Remove(changedFile.FilePath.ToLower());
											}
											catch (Exception exc)
											{
												ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
												ExtensibilitySupport.WriteMessageToOutputWindow(exc.Message);
											}
										}

										// A deleted folder removes the target of every known file
										// whose lowercase path starts with the folder's path.
										if (_knownFolders.Contains(changedFile.FilePath.ToLower()))
										{
											try
											{
												var folderPath = changedFile.FilePath.ToLower();

												_knownFolders.Remove(folderPath);

												var filesToDelete = _knownContentFiles.Where(f => f.StartsWith(folderPath + Path.DirectorySeparatorChar)).ToList();

												foreach (var fileToDelete in filesToDelete)
												{
													var targetFilePath = GetTargetFilePath(fileToDelete);

													RemoveReadonlyAttribute(targetFilePath);

													File.Delete(targetFilePath);

													ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncDeleteComplete, targetFilePath);

													_knownContentFiles.Remove(fileToDelete);
												}
											}
											catch (Exception exc)
											{
												ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
												ExtensibilitySupport.WriteMessageToOutputWindow(exc.Message);
											}
										}
									}
									else
									{
										if (changedFile.ChangeType == WatcherChangeTypes.Renamed)
										{
											if (_knownContentFiles.Contains(changedFile.OldFilePath.ToLower()))
											{
												try
												{
													var oldTargetFilePath = GetTargetFilePath(changedFile.OldFilePath);
													var newTargetFilePath = GetTargetFilePath(changedFile.FilePath);

													File.Move(oldTargetFilePath, newTargetFilePath);

													ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncRenameComplete, changedFile.OldFilePath, changedFile.FilePath);
													_knownContentFiles.Remove(changedFile.OldFilePath.ToLower());
													_knownContentFiles.Add(changedFile.FilePath.ToLower());
												}
												catch (Exception exc)
												{
													ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
													ExtensibilitySupport.WriteMessageToOutputWindow(exc.Message);
												}
											}
											else
											{
												if (IsContentItem(changedFile.FilePath, _watchedProjectInfo.Project.ProjectItems))
													UpdateChangedFile(changedFile.FilePath);
											}

											// Folder rename. Example: c:\web\views renamed to
											// c:\web\pages maps known file c:\web\views\a.cshtml
											// to c:\web\pages\a.cshtml. Here oldTargetFilePath is
											// the destination under the new name and
											// newTargetFilePath is the existing target, and the
											// existing target is moved into the destination.
											var oldFolderPathKey = changedFile.OldFilePath.ToLower();

											if (_knownFolders.Contains(oldFolderPathKey))
											{
												_knownFolders.Remove(oldFolderPathKey);
												_knownFolders.Add(changedFile.FilePath.ToLower());

												var filesToDelete = _knownContentFiles.Where(f => f.StartsWith(oldFolderPathKey + Path.DirectorySeparatorChar)).ToList();

												foreach (var f in filesToDelete)
												{
													try
													{
														// The tail is cut from the lowercase key, so the new
														// known path carries a lowercased remainder.
														var newFullPath = Path.Combine(changedFile.FilePath, f.Substring(oldFolderPathKey.Length + 1));
														var oldTargetFilePath = GetTargetFilePath(newFullPath);
														var oldTargetFileDirPath = Path.GetDirectoryName(oldTargetFilePath);

														if (!Directory.Exists(oldTargetFileDirPath))
															Directory.CreateDirectory(oldTargetFileDirPath);

														var newTargetFilePath = GetTargetFilePath(f);

														File.Move(newTargetFilePath, oldTargetFilePath);

														_knownContentFiles.Remove(f);
														_knownContentFiles.Add(newFullPath.ToLower());
													}
													catch (Exception exc)
													{
														ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
														ExtensibilitySupport.WriteMessageToOutputWindow(exc.Message);
													}
												}
											}
										}
									}
								}
							}

							// Only consecutive COM failures count, so a successful batch resets
							// the counter.
							errCntr = 0;

							lock (_changedFilesLock)
							{
								// Removes only the entries that were processed, so events queued
								// during the batch stay for the next pass.
								_changedFiles.RemoveWhere(e => changedFiles.Any(f => ReferenceEquals(e, f)));
							}
						}

						// Blocks with no timeout until a handler or Shutdown calls Set.
						_newChangedFilesEvent.WaitOne();
					}
					catch (System.Runtime.InteropServices.COMException)
					{
						if (errCntr++ == 10)
							throw;

						Thread.Sleep(2000);
					}
				}
			}
			catch (Exception exc)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow("AutoCopyFileUpdateWorker failed");
				ExtensibilitySupport.WriteExceptionToOutputWindow(exc);

				// Cleared so Shutdown does not Join a thread that has already ended.
				_fileUpdateWorkerThread = null;
			}
		}

		/// <summary>
		/// Registers the file and its folder as known, so later deletes and renames are mirrored,
		/// then copies the file to the target and creates the target directory if needed.
		/// </summary>
		private void UpdateChangedFile(string changedFile)
		{
			var changedFilePathKey = changedFile.ToLower();

			if (!_knownContentFiles.Contains(changedFilePathKey))
				_knownContentFiles.Add(changedFilePathKey);

			var changedFileDirPathKey = Path.GetDirectoryName(changedFile).ToLower();

			if (!_knownFolders.Contains(changedFileDirPathKey))
				AddDirectoryPaths(Path.GetDirectoryName(_watchedProjectInfo.Project.FileName).ToLower(), changedFileDirPathKey);

			try
			{
				var targetFilePath = GetTargetFilePath(changedFile);

				var targetFileDirPath = Path.GetDirectoryName(targetFilePath);

				if (!Directory.Exists(targetFileDirPath))
					Directory.CreateDirectory(targetFileDirPath);

				// File.Copy with overwrite fails on a read-only destination, so the attribute is
				// cleared first; it is cleared again afterwards because the copy takes the
				// source's attributes.
				RemoveReadonlyAttribute(targetFilePath);

				File.Copy(changedFile, targetFilePath, true);

				RemoveReadonlyAttribute(targetFilePath);

				ExtensibilitySupport.WriteMessageToOutputWindow(Resources.AutoSyncUpdateComplete, changedFile);
			}
			catch (Exception exc)
			{
				ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ContentSyncNonFatalError);
				ExtensibilitySupport.WriteExceptionToOutputWindow(exc);
			}
		}

		private void RemoveReadonlyAttribute(string targetFilePath)
		{
			if (File.Exists(targetFilePath))
			{
				var fileAttributes = File.GetAttributes(targetFilePath);

				if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					File.SetAttributes(targetFilePath, fileAttributes & ~FileAttributes.ReadOnly);
			}
		}

		/// <summary>
		/// Maps a source path under the project directory to the deploy folder. Example: project
		/// c:\web\web.csproj and file c:\web\views\a.cshtml give views\a.cshtml, which is combined
		/// with the deploy folder. Only a deploy folder starting with "." is resolved against
		/// ProjectFolder, and GetFullPath normalizes any "..".
		/// </summary>
		private string GetTargetFilePath(string changedFile)
		{
			string currentPath = _watchedProjectInfo.Project.FileName;

			string projectPath = Path.GetDirectoryName(currentPath);

			string relativePath = changedFile.Substring(projectPath.Length + 1);

			var sitecoreDeployFolder = _sitecoreProject.CurrentConfig.GetPropertyValue("SitecoreDeployFolder");

			if (sitecoreDeployFolder.StartsWith("."))
				sitecoreDeployFolder = Path.Combine(_sitecoreProject.ProjectFolder, sitecoreDeployFolder);

			string fullPath = Path.GetFullPath(Path.Combine(sitecoreDeployFolder, relativePath));

			return fullPath;
		}

		private bool IsContentItem(string filenamePath, ProjectItems projectItems)
		{
			var projectItem = GetProjectItem(filenamePath, projectItems);

			return projectItem != null && IsProjectItemAContentItem(projectItem);
		}

		/// <summary>
		/// An item is content only when its ItemType property equals "Content"; an item without
		/// that property is not content.
		/// </summary>
		private bool IsProjectItemAContentItem(ProjectItem projectItem)
		{
			foreach (Property property in projectItem.Properties)
				if (property.Name == "ItemType")
					return property.Value.ToString() == "Content";

			return false;
		}

		/// <summary>
		/// Depth-first search by case-insensitive full path. An item whose FileNames throws a
		/// COMException is skipped together with its children.
		/// </summary>
		private ProjectItem GetProjectItem(string filePath, ProjectItems projectItems)
		{
			foreach (ProjectItem projectItem in projectItems)
			{
				var projectItemFilePath = string.Empty;

				try { projectItemFilePath = projectItem.FileNames[0]; }
				catch (System.Runtime.InteropServices.COMException) { continue; }

				if (projectItemFilePath.ToLower() == filePath.ToLower())
					return projectItem;

				var subItem = GetProjectItem(filePath, projectItem.ProjectItems);

				if (subItem != null)
					return subItem;
			}

			return null;
		}

		private void InitFileWatcher()
		{
			// Created is not subscribed, so new files arrive through the Changed events raised
			// when they are written.
			_fsWatcher = new FileSystemWatcher(Path.GetDirectoryName(_projectPath)) {
				IncludeSubdirectories = true,
				EnableRaisingEvents = true
			};

			_fsWatcher.Deleted += fsWatcher_EventHandler;
			_fsWatcher.Changed += fsWatcher_EventHandler;
			_fsWatcher.Renamed += fsWatcher_Renamed;
		}

		private void fsWatcher_Renamed(object sender, RenamedEventArgs e)
		{
			lock (_changedFilesLock)
			{
				var fileChange = new FileChangeEvent {
					ChangeType = e.ChangeType,
					OldFilePath = e.OldFullPath,
					FilePath = e.FullPath
				};

				if (!_changedFiles.Contains(fileChange))
				{
					_changedFiles.Add(fileChange);

					_newChangedFilesEvent.Set();
				}
			}
		}

		private void fsWatcher_EventHandler(object sender, FileSystemEventArgs e)
		{
			lock (_changedFilesLock)
			{
				var fileChange = new FileChangeEvent { ChangeType = e.ChangeType, FilePath = e.FullPath };

				_changedFiles.Remove(fileChange);
				_changedFiles.Add(fileChange);

				_newChangedFilesEvent.Set();
			}
		}

		/// <summary>
		/// The watcher is disposed first so that no new events arrive. Then the flag is set and the
		/// event signalled, which wakes a worker blocked in WaitOne, and Join waits for it to
		/// finish its current batch.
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

			if (_fileUpdateWorkerThread != null)
				_fileUpdateWorkerThread.Join();
		}
	}
}
