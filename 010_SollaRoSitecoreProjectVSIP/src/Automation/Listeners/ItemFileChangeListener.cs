/*
 * Watches item files on disk through the Visual Studio file change service and passes change
 * notifications on to subscribers. ObserveFileChange registers a file under its lowercased Url and
 * stores the cookie the service returns, UnObserveFileChange uses that cookie to unregister, and
 * IgnoreChanges suspends or resumes notifications for a file already being watched. When the
 * service reports changes, FilesChanged wraps the reported paths in FileChangeEventArgs and raises
 * FilesChangedEvent. The dictionary of watched files is the shared state, so a file must be
 * observed first; ignoring or unobserving an unknown file does nothing.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners
{
    class ItemFileChangeListener : IVsFileChangeEvents
    {
        private SitecoreProjectNode _project;
        private IVsFileChangeEx _fileChangeService;
        /// <summary>
        /// Keyed by the lowercased Url, and each entry keeps the cookie that UnObserveFileChange
        /// later needs to unregister the file.
        /// </summary>
        private Dictionary<string, ChangeInfo> _WatchedFiles = new Dictionary<string, ChangeInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemFileChangeListener" /> class.
        /// </summary>
        /// <param name="project">The project.</param>
        public ItemFileChangeListener(SitecoreProjectNode project)
        {
            _project = project;

            _fileChangeService = (IVsFileChangeEx)project.Site.GetService(typeof(SVsFileChangeEx));
        }

        /// <summary>
        /// Observes the file change.
        /// </summary>
        /// <param name="item">The item.</param>
        public void ObserveFileChange(SitecoreItemNode item)
        {
            // Lowercasing makes the key case-insensitive, so C:\Items\A.item and c:\items\a.item
            // share one entry; the lowercased path is also what the service receives.
            var fileLocation = item.Url.ToLower();
            // Virtual item nodes are never watched, and a file that is already watched is not
            // registered again, so each file holds at most one cookie.
            if (!item.ItemNode.IsVirtual && !_WatchedFiles.ContainsKey(fileLocation))
            {
                uint cookie;
                // Only timestamp changes and deletions are requested. A failing HRESULT becomes an
                // exception, and in that case nothing is added to the dictionary.
                ErrorHandler.ThrowOnFailure(_fileChangeService.AdviseFileChange(fileLocation, (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Time | _VSFILECHANGEFLAGS.VSFILECHG_Del), this, out cookie));

                var info =
                    new ChangeInfo
                    {
                        Cookie = cookie,
                        ItemNode = item
                    };

                _WatchedFiles.Add(fileLocation, info);
            }
        }

        /// <summary>
        /// Stops observing file changes.
        /// </summary>
        /// <param name="item">The item.</param>
        public void UnObserveFileChange(SitecoreItemNode item)
        {
            var fileLocation = item.Url.ToLower();
            if (_WatchedFiles.ContainsKey(fileLocation))
            {
                var info = _WatchedFiles[fileLocation];
                // The entry is removed before unadvising, so if UnadviseFileChange fails and
                // throws, the file is no longer listed as watched.
                _WatchedFiles.Remove(fileLocation);
                ErrorHandler.ThrowOnFailure(_fileChangeService.UnadviseFileChange(info.Cookie));
            }
        }

        /// <summary>
        /// Ignores the file changes.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="ignore">if set to <c>true</c> [ignore].</param>
        public void IgnoreChanges(SitecoreItemNode item, bool ignore)
        {
            var fileLocation = item.Url.ToLower();
            if (_WatchedFiles.ContainsKey(fileLocation))
            {
                if (!ignore)
                {
                    //ensure that when being notified, we are up to date
                    ErrorHandler.ThrowOnFailure(_fileChangeService.SyncFile(fileLocation));
                }
                // The cookie argument is 0, so the file is identified by its path rather than by
                // the stored cookie. Passing true sends 1 to suspend notifications and false sends
                // 0 to resume them.
                ErrorHandler.ThrowOnFailure(_fileChangeService.IgnoreFile(0, fileLocation, ignore ? 1 : 0));

            }
        }

        #region IVsFileChangeEvents Members

        /// <summary>
        /// Called when [directory changed].
        /// </summary>
        /// <param name="pszDirectory">The PSZ directory.</param>
        /// <returns></returns>
        public int DirectoryChanged(string pszDirectory)
        {
            // Directory notifications are acknowledged with S_OK and otherwise ignored.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called when [files changed].
        /// </summary>
        /// <param name="cChanges">The c changes.</param>
        /// <param name="rgpszFile">The RGPSZ file.</param>
        /// <param name="rggrfChange">The RGGRF change.</param>
        /// <returns></returns>
        public int FilesChanged(uint cChanges, string[] rgpszFile, uint[] rggrfChange)
        {
            // Handlers run only when at least one is attached. cChanges and rggrfChange are not
            // passed on, so subscribers receive paths only and cannot tell a deletion from a
            // timestamp change.
            if (_filesChangedEvent != null)
            {
                var args = new FileChangeEventArgs(rgpszFile);
                _filesChangedEvent(this, args);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Occurs when [files changed event].
        /// </summary>
        private event FileChangeHandler _filesChangedEvent;
        /// <summary>
        /// The public event forwards subscriptions to the private delegate that FilesChanged
        /// invokes.
        /// </summary>
        public event FileChangeHandler FilesChangedEvent
        {
            add { _filesChangedEvent += value; }
            remove { _filesChangedEvent -= value; }
        }


        #region Nested Types

        /// <summary>
        /// Pairs the advise cookie with the item node it was registered for.
        /// </summary>
        private class ChangeInfo
        {
            /// <summary>
            /// Gets or sets the cookie.
            /// </summary>
            /// <value>
            /// The cookie.
            /// </value>
            public uint Cookie { get; set; }
            /// <summary>
            /// Gets or sets the item node.
            /// </summary>
            /// <value>
            /// The item node.
            /// </value>
            public SitecoreItemNode ItemNode { get; set; }
        }

        public class FileChangeEventArgs: System.EventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="FileChangeEventArgs"/> class.
            /// </summary>
            /// <param name="files">The file list.</param>
            public FileChangeEventArgs(IEnumerable<string> files)
            {
                Files = files;
            }

            /// <summary>
            /// Gets the files.
            /// </summary>
            /// <value>
            /// The files.
            /// </value>
            public IEnumerable<string> Files
            {
                get; private set;
            }
        }

        /// <summary>
        /// Class of changed file handlers.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        public delegate void FileChangeHandler(object sender, FileChangeEventArgs args);


        #endregion
        #endregion
    }
}
