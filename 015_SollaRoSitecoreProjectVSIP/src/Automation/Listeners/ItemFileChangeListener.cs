/*
 * Watches item files on disk through the shell's file-change service and passes change
 * notifications on as a managed FilesChangedEvent. ObserveFileChange subscribes an item for delete
 * and timestamp changes and stores the returned cookie under the item's lower-cased Url.
 * UnObserveFileChange later uses that cookie to unsubscribe. IgnoreChanges switches notifications
 * off or on for a file that is already watched. When it switches them back on, it syncs the file
 * first so that changes made while ignored are not reported afterwards.
 */
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.Automation.Listeners {
    internal class ItemFileChangeListener : IVsFileChangeEvents {
        private SitecoreProjectNode _project;
        private IVsFileChangeEx _fileChangeService;

        /// <summary>
        /// Keys are lower-cased Urls, so paths that differ only in case share one subscription.
        /// Each entry holds the cookie needed to unsubscribe.
        /// </summary>
        private Dictionary<string, ChangeInfo> _WatchedFiles = new Dictionary<string, ChangeInfo>();

        public ItemFileChangeListener(SitecoreProjectNode project) {
            _project = project;
            _fileChangeService = (IVsFileChangeEx)project.Site.GetService(typeof(SVsFileChangeEx));
        }

        public void ObserveFileChange(SitecoreItemNode item) {
            string url = item.Url.ToLower();

            // Virtual item nodes are never watched, and a url that is already watched is not
            // advised twice, so a repeated call has no effect.
            if (!item.ItemNode.IsVirtual && !_WatchedFiles.ContainsKey(url)) {
                uint cookie;

                // If the subscription fails, this throws before the entry is added, so the
                // dictionary only ever holds urls with a valid cookie.
                ErrorHandler.ThrowOnFailure(_fileChangeService.AdviseFileChange(url, (uint)(_VSFILECHANGEFLAGS.VSFILECHG_Del | _VSFILECHANGEFLAGS.VSFILECHG_Time), (IVsFileChangeEvents)this, out cookie));

                ChangeInfo info = new ChangeInfo() {
                    Cookie = cookie,
                    ItemNode = item
                };
                _WatchedFiles.Add(url, info);
            }
        }

        public void UnObserveFileChange(SitecoreItemNode item) {
            string url = item.Url.ToLower();

            if (_WatchedFiles.ContainsKey(url)) {
                ChangeInfo info = _WatchedFiles[url];
                // The entry is removed before unadvising, so if UnadviseFileChange fails and
                // throws, the url has already been forgotten.
                _WatchedFiles.Remove(url);
                ErrorHandler.ThrowOnFailure(_fileChangeService.UnadviseFileChange(info.Cookie));
            }
        }

        public void IgnoreChanges(SitecoreItemNode item, bool ignore) {
            string url = item.Url.ToLower();

            // Items that were never observed are ignored silently. Both switching directions apply
            // only to watched urls.
            if (_WatchedFiles.ContainsKey(url)) {
                if (ignore == false) {
                    ErrorHandler.ThrowOnFailure(_fileChangeService.SyncFile(url));
                }
                ErrorHandler.ThrowOnFailure(_fileChangeService.IgnoreFile(0, url, ignore ? 1 : 0));
            }
        }

        public int DirectoryChanged(string pszDirectory) {
            return VSConstants.S_OK;
        }

        public int FilesChanged(
            uint cChanges,
            string[] rgpszFile,
            uint[] rggrfChange) {
            // Raise a FilesChangedEvent
            if (_filesChangedEvent != null) {
                // Only the file paths are passed on. The change count and the per-file delete or
                // timestamp flags are dropped.
                var args = new FileChangeEventArgs(rgpszFile);
                _filesChangedEvent(this, args);
            }
            return VSConstants.S_OK;
        }

        // Define the signature of delegate method that will deal with the event
        public delegate void FileChangeHandler(
            object sender,
            FileChangeEventArgs args);

        // Define the event
        public event FileChangeHandler FilesChangedEvent {
            add { _filesChangedEvent += value; }
            remove { _filesChangedEvent -= value; }
        }

        // Define the event private delegate
        private FileChangeHandler _filesChangedEvent;

        // Declare a class for event parameters
        public class FileChangeEventArgs : EventArgs {
            public FileChangeEventArgs(IEnumerable<string> files) {
                this.Files = files;
            }

            public IEnumerable<string> Files { get; private set; }
        }

        private class ChangeInfo {
            public uint Cookie { get; set; }
            public SitecoreItemNode ItemNode { get; set; }
        }
    }
}
