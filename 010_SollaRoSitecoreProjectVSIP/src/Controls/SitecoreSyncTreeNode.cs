/*
 * Represents one item in a Visual Studio project versus Sitecore sync tree view. Each node holds
 * the parsed project copy and the Sitecore copy of the item, the status found by comparing them,
 * and the action the user chose. CompareToSitecore reads the item's serialized file from the
 * project folder, fetches the same item through the TDS web service client, and sets SyncStatus,
 * handing field-by-field checks to CompareSitecoreFields. DrawNode owner-draws a row with icon,
 * caption, colored status and action columns from that state. DoSyncAction then applies the chosen
 * action, either editing project files and nodes or loading and deleting items in Sitecore, and
 * resets the node to NoAction and Same when a case runs to its end. Each node is linked to a
 * SitecoreItemNode in the project and follows it through that node's replacement event until
 * ReleaseEvents or Remove unhooks it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using SollaRo.SitecoreProject.VSIP.Controls.Contracts;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreCommon.Data.Items;
using Microsoft.VisualStudio.Project;
using SollaRo.SitecoreCommon.Data;
using System.Drawing;
using System.Drawing.Imaging;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreProject.VSIP;
using SollaRo.SitecoreProject.VSIP.Caching;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// Acts both as a row in the sync tree view and as an IDeployItem whose Text and Children come
    /// from the TreeNode itself.
    /// </summary>
    internal class SitecoreSyncTreeNode : TreeNode, IDiffListItemPair, IDeployItem
    {
        // Indicates the what operations are to be performed
        internal enum SyncActions
        {
            /// <summary>
            /// DoSyncAction returns at once for this value and does not reset the node's status.
            /// </summary>
            NoAction,
            /// <summary>
            /// Pushes the project file text to Sitecore through LoadItem, sharing its code path in
            /// DoSyncAction with AddToSitecore.
            /// </summary>
            UpdateSitecore,
            /// <summary>
            /// Shares handling with Merge: for Renamed, Moved or MoveRename nodes it renames the
            /// project item and its descendants, otherwise it only calls RefreshSitecoreInfo on the
            /// project item.
            /// </summary>
            UpdateProject,
            /// <summary>
            /// Creates a project item under the parent node's project item, copying that parent's
            /// synchronization, deployment and exclusion options.
            /// </summary>
            AddToProject,
            AddToSitecore,
            RemoveFromProject,
            /// <summary>
            /// Deletes in Sitecore, outright for Broken items, otherwise to the recycle bin unless
            /// the project's RecursiveDeployAction is the string Delete.
            /// </summary>
            RemoveFromSitecore,
            Merge,
        }

        // Indicates the sync status
        internal enum SyncStatuses
        {
            /// <summary>
            /// Set when the serialized texts are identical, when the fields match after ignored
            /// fields and languages are skipped, or when the item is NeverDeploy.
            /// </summary>
            Same,
            Different,
            /// <summary>
            /// Fields differ and the Sitecore copy has the later Statistics.Updated value;
            /// ProjectNewer is the reverse, and Different means both times are equal.
            /// </summary>
            SitecoreNewer,
            ProjectNewer,
            MissingInSitecore,
            /// <summary>
            /// The item exists in Sitecore but no serialized file was read from the project.
            /// </summary>
            MissingInProject,
            /// <summary>
            /// Set when the service returned an empty byte array, which includes the case of a
            /// CommunicationException during the fetch.
            /// </summary>
            Broken,
            Renamed,
            Moved,
            MoveRename,
            /// <summary>
            /// Set when the service reports several items at this path; the node's child rows are
            /// cleared and DrawNode shows no action column for it.
            /// </summary>
            Duplicate,
        }


        // String representations of sync status enums
        internal static readonly Dictionary<SyncStatuses, string> StatusText = new Dictionary<SyncStatuses, string> 
        { 
            { SyncStatuses.Same, "Same" },
            { SyncStatuses.Different, "Different" },
            { SyncStatuses.ProjectNewer, "Project item Newer" },
            { SyncStatuses.SitecoreNewer, "Sitecore item Newer" },
            { SyncStatuses.MissingInProject, "Missing in Project" },
            { SyncStatuses.MissingInSitecore, "Missing in Sitecore" },
            { SyncStatuses.Broken, "Broken" },
            { SyncStatuses.Duplicate, "Duplicate" },
            { SyncStatuses.Moved, "Moved" },
            { SyncStatuses.MoveRename, "Move & Rename" },
            { SyncStatuses.Renamed, "Renamed" },
        };


        // TreeNode class members
        // A reference to the SitecoreItemNode this node represents
        private SitecoreItemNode _sitecoreItemNode;

        /// <summary>
        /// When true, CompareToSitecore makes no service call and uses the local file's UTF-8 bytes
        /// as the remote item, so the two texts are equal.
        /// </summary>
        public bool QuickCheckCrcMatch { get; set; }

        /// <summary>
        /// Pixel width of the status column in DrawNode; the status column starts two StatusSize
        /// widths before the row's right edge.
        /// </summary>
        public int StatusSize { get; set; }

        /// <summary>
        /// Item parsed from the project's serialized file; set by CompareToSitecore,
        /// ReloadLocalItem, SetRenameLocal and SetMoveLocal, and stays null when the project has no
        /// file for the item.
        /// </summary>
        public IItem LocalItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Item parsed from the bytes the Sitecore service returned; CompareToSitecore sets it back
        /// to null when the item found by path sits at another path or was found by ID under
        /// another parent.
        /// </summary>
        public IItem SitecoreItem
        {
            get;
            private set;
        }

        // Current node sync status
        public SyncStatuses SyncStatus { get; private set; }
        // Desired sync action
        internal SyncActions SyncAction { get; set; }

        // True if node can be checked off.
        internal bool Enabled { get; private set; }

        // True if node is masked and will be disabled if checked
        internal bool Masked { get; set; }

        // True if node is excluded from deployment.
        internal bool Excluded { get; set; }

        /// <summary>
        /// True only for the node built from the project itself; that node has no SitecoreItemNode,
        /// draws the project's image list icon, and is skipped by CompareToSitecore.
        /// </summary>
        internal bool IsProjectRootNode { get; set; }

        // Private members
        // The path to the item node relative to the project root
        private string _sitecorePath;
        // The path to the icon representing this node (if any).
        private string _iconPath;
        // The name displayed in the diff list
        private string _caption;
        // The project this node belongs to.
        private SitecoreProjectNode _project;

        // A bool to indicate that the node is to be highlighted (such as a node that has been recently 
        // created).
        internal bool Highlighted { get; set; }
        // Brushes used to send color highlights.
        private static Brush _highlightBrush = new SolidBrush(Color.FromArgb(255, 255, 192));


        public SitecoreProjectNode Project
        {
            get
            {
                return _project;
            }
        }

        public string SitecorePath
        {
            get
            {
                return _sitecorePath;
            }
        }

        internal string Caption
        {
            get
            {
                return _caption;
            }
        }

        /// <summary>
        /// Prefers the project copy and falls back to the Sitecore copy for items that exist only
        /// in Sitecore; null if neither has been loaded.
        /// </summary>
        public IItem SafeItem
        {
            get
            {
                return LocalItem ?? SitecoreItem;
            }
        }

        /// <summary>
        /// Uses the linked item node's own setting when there is one. A node without one inherits
        /// only KeepAllChildrenSynchronized from its parent chain; any other parent setting
        /// resolves to NoChildSynchronization. The parent is cast to SitecoreSyncTreeNode.
        /// </summary>
        internal ChildItemSynchronizationOptions NodeSynchronizationOption
        {
            get
            {
                if (SitecoreItemNode != null)
                {
                    return SitecoreItemNode.ChildItemSynchronization;
                }
                else if (Parent != null && ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                {
                    return ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption;
                }
                return ChildItemSynchronizationOptions.NoChildSynchronization;
            }
        }

        /// <summary>
        /// Lazily yields each child row; the foreach cast throws InvalidCastException if a child is
        /// not a SitecoreSyncTreeNode.
        /// </summary>
        public IEnumerable<IDeployItem> Children
        {
            get
            {
                foreach (SitecoreSyncTreeNode c in Nodes)
                    yield return c as IDeployItem;
            }
        }

        /// <summary>
        /// Explicit interface member, so deploy code reads the same Text the tree view displays.
        /// </summary>
        string IDeployItem.Text
        {
            get
            {
                return Text;
            }
        }



        // Constructor
        public SitecoreSyncTreeNode(SitecoreItemNode sitecoreItemNode)
        {
            // Assigns through the property setter, so this node subscribes to the item node's
            // replacement event from the start.
            SitecoreItemNode = sitecoreItemNode;
            // Stores the path in the form produced by Support.MakeSitecorePath; CompareToSitecore
            // and the delete calls send this value to the service.
            _sitecorePath = Support.MakeSitecorePath(sitecoreItemNode.SitecorePath);
            _caption = sitecoreItemNode.Caption;
            // Null if the project manager is not a SitecoreProjectNode.
            _project = sitecoreItemNode.ProjectMgr as SitecoreProjectNode;
            _iconPath = SitecoreIconCache.GetIconPathForItem(_project, sitecoreItemNode, false);
            Text = sitecoreItemNode.Caption;
            // 125 pixels, the same fixed width DrawNode uses for the action column.
            StatusSize = 125;
        }


        /// <summary>
        /// Root row for the whole project: no SitecoreItemNode, Sitecore path or icon path is set.
        /// </summary>
        public SitecoreSyncTreeNode(SitecoreProjectNode project)
        {
            _caption = project.Caption;
            _project = project;
            _iconPath = null;
            Text = project.Caption;
            IsProjectRootNode = true;
            StatusSize = 125;
        }


        // Constructor for remote node
        public SitecoreSyncTreeNode(SitecoreProjectNode project, string path, string icon)
        {
            // Used for items found only in Sitecore: the status starts as MissingInProject and no
            // SitecoreItemNode is linked.
            _project = project;
            _iconPath = icon;
            _sitecorePath = path;
            // Caption is the text after the last slash, minus the serialization extension. For
            // example, if the extension were .item, a path ending in /Home.item gives Home; a path
            // with no slash keeps the whole string, since LastIndexOf returns -1 and Substring
            // starts at 0.
            _caption = path.Substring(path.LastIndexOf("/") + 1);
            if (_caption.EndsWith(_project.GetSerializationFileExtension()))
            {
                _caption = _caption.Substring(0, _caption.Length - _project.GetSerializationFileExtension().Length);
            }
            Text = _caption;


            SyncAction = SyncActions.NoAction;
            SyncStatus = SyncStatuses.MissingInProject;
            StatusSize = 125;
        }

        // Custom draws this node.
        public void DrawNode(SyncWithSitecore owner, object sender, DrawTreeNodeEventArgs e)
        {
            // The row rectangle runs from the node's left edge to the right side of the tree's
            // client area, so the status and action columns line up at every depth. The sender is
            // used as a TreeView.
            TreeView myTreeView = sender as TreeView;
            // Draw out the tree
            Rectangle widthBounds = new Rectangle(
                e.Bounds.Left,
                e.Bounds.Top,
                myTreeView.ClientSize.Width - e.Bounds.Left,
                e.Bounds.Height
                );
            // when a node is added, it is outside of the normal paint cycle
            // adding it can and does cause a negative x or y value when expanded
            // by checking for that we can get a smooth update on the pane
            if (e.Bounds.X < 0 || e.Bounds.Y < 0)
            {
                return;
            }

            // Checked rows use the active caption colors. Masked unchecked rows get a faded text
            // brush from Support.GetMaskedBrush, which the finally block disposes.
            Brush backgroundbrush;
            Brush foregroundBrush;

            if (Checked)
            {
                // Selected
                backgroundbrush = SystemBrushes.ActiveCaption;
                foregroundBrush = SystemBrushes.ActiveCaptionText;
            }
            else
            {
                //Not Selected
                backgroundbrush = SystemBrushes.Window;
                if (Masked)
                {
                    foregroundBrush = Support.GetMaskedBrush(SystemBrushes.WindowText, backgroundbrush);
                    backgroundbrush = SystemBrushes.Window;
                }
                else
                {
                    foregroundBrush = SystemBrushes.WindowText;
                    backgroundbrush = SystemBrushes.Window;
                }
            }

            try
            {
                // The highlight strip starts 2 pixels left of the node bounds and is 26 pixels
                // wider than them.
                if (Highlighted)
                {
                    e.Graphics.FillRectangle(_highlightBrush, new Rectangle(
                        e.Bounds.Left - 2,
                        e.Bounds.Top,
                        e.Bounds.Width + 26,
                        e.Bounds.Height
                        ));
                }
                // Skipping the background fill on highlighted unchecked rows keeps the highlight
                // visible; a checked row paints over it.
                if (!Highlighted || Checked)
                {
                    e.Graphics.FillRectangle(backgroundbrush, widthBounds);
                }

                // The icon is drawn in a square whose side is the row height at the node's left
                // edge; the caption starts 2 pixels after that square.
                if (!String.IsNullOrEmpty(_iconPath) || IsProjectRootNode)
                {
                    SitecoreProjectNode p = _project;
                    Rectangle iconBounds = new Rectangle(
                        e.Bounds.Left,
                        e.Bounds.Top,
                        e.Bounds.Height,
                        e.Bounds.Height
                        );

                    // The using block disposes the bitmap after drawing; for the root row it is a
                    // new Bitmap copy, so the image list's own image is left intact.
                    using (var b = GetNodeIconBitmap(p, IsProjectRootNode))
                    {
                        if (b != null)
                        {
                            e.Graphics.DrawImage(b, iconBounds);

                            // Masked unchecked icons get a wash of the window color at alpha 192
                            // laid over them to fade them; Color.White is used when the window
                            // brush is not a SolidBrush.
                            if (Masked && !Checked)
                            {
                                Color color;
                                if (SystemBrushes.Window is SolidBrush)
                                    color = (SystemBrushes.Window as SolidBrush).Color;
                                else
                                    color = Color.White;
                                using (SolidBrush whiteBrush = new SolidBrush(Color.FromArgb(192, color.R, color.G, color.B)))
                                {
                                    e.Graphics.FillRectangle(whiteBrush, iconBounds);
                                }
                            }
                        }
                    }
                }

                string statusText = GetSyncStatusText(SyncStatus);
                // The status column starts two StatusSize widths before the row's right edge but
                // never left of x = 300. Example: right edge 800 and StatusSize 125 put status at
                // 550–675 and the action column at 675–800; a right edge of 500 gives max(250,
                // 300) = 300.
                Rectangle statusBounds = new Rectangle(
                    Math.Max(widthBounds.Right - StatusSize * 2, 300),
                    widthBounds.Top,
                    StatusSize,
                    widthBounds.Height
                    );
                // The caption fills the space between the icon and the status column.
                Rectangle bounds = new Rectangle(
                    widthBounds.Left + widthBounds.Height + 2,
                    widthBounds.Top,
                    statusBounds.Left - (widthBounds.Left + widthBounds.Height + 2),
                    widthBounds.Height
                    );
                if (Excluded)
                    e.Graphics.DrawString(_caption + " " + Resources.Excluded, owner.ItalicTreeNodeFont, foregroundBrush, bounds);
                else
                    e.Graphics.DrawString(_caption + "", myTreeView.Font, foregroundBrush, bounds);

                // Rows whose status is Same show neither status nor action text.
                if (SyncStatus != SyncStatuses.Same)
                {
                    // Checked rows draw the status in the selection text color; otherwise the
                    // color comes from GetSyncStatusColor, faded when masked.
                    if (Checked)
                        e.Graphics.DrawString(statusText, myTreeView.Font, foregroundBrush, statusBounds);
                    else
                    {
                        if (Masked)
                        {
                            using (Brush maskedBrush = Support.GetMaskedBrush(GetSyncStatusColor(SyncStatus), backgroundbrush))
                                e.Graphics.DrawString(statusText, myTreeView.Font, maskedBrush, statusBounds);
                        }
                        else
                        {
                            using (Brush textBrush = new SolidBrush(GetSyncStatusColor(SyncStatus)))
                                e.Graphics.DrawString(statusText, myTreeView.Font, textBrush, statusBounds);
                        }
                    }

                    // Duplicate rows show the status without an action column.
                    if (SyncStatus != SyncStatuses.Duplicate)
                    {
                        Rectangle actionBounds = new Rectangle(
                            statusBounds.Left + statusBounds.Width,
                            widthBounds.Top,
                            125,
                            widthBounds.Height);
                        e.Graphics.DrawString(GetSyncActionText(SyncAction), myTreeView.Font, foregroundBrush, actionBounds);
                    }
                }

                // If node has focus, draw the standard focus rectangle around it.
                if ((e.State & (TreeNodeStates.Focused)) != 0)
                {
                    using (Pen focusPen = new Pen(Color.Black))
                    {
                        focusPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Rectangle focusBounds = new Rectangle(
                            widthBounds.Left,
                            widthBounds.Top,
                            widthBounds.Width,
                            widthBounds.Height
                            );
                        // Shrinking the size by one pixel keeps the dotted right and bottom edges
                        // inside the row, because DrawRectangle draws one pixel past Width and
                        // Height.
                        focusBounds.Size = new Size(focusBounds.Width - 1, focusBounds.Height - 1);
                        e.Graphics.DrawRectangle(focusPen, focusBounds);
                    }

                }

            }
            catch (Exception exc)
            {
                // Any drawing exception replaces the row with the exception message in red instead
                // of escaping the paint event.
                e.Graphics.FillRectangle(backgroundbrush, widthBounds);
                e.Graphics.DrawString(String.Format("Exception {0}({1})", exc.Message, exc.GetType().Name), myTreeView.Font, Brushes.Red, widthBounds);
                return;
            }
            finally
            {
                // the foreground brush is the only brush where the box is guaranteed to 
                // have been created in this routine, and therefore needs to be disposed
                // the state is double check to protect against the case where we are masked
                // but were a combination of actions cleared the masked state. E.G. We are 
                // masked, checked and we have the click away from it. Checked = false, but 
                // masked is still set.
                if (foregroundBrush != null && !Checked && Masked)
                    foregroundBrush.Dispose();
            }
        }

        /// <summary>
        /// The project root uses the first image in the project's image list. Other nodes look up
        /// _iconPath through SitecoreIconCache against the project's Sitecore web URL, and a null
        /// result means DrawNode draws no icon.
        /// </summary>
        private Bitmap GetNodeIconBitmap(SitecoreProjectNode project, bool isProjectRootNode)
        {
            if (IsProjectRootNode)
                return new Bitmap(SitecoreProjectNode.GetIconImageList.Images[0]);
            return SitecoreIconCache.GetIcon(project, null, project.SitecoreWebUrl, _iconPath);
        }



        // Indicates to the browser pane what text, if any, to display next to the node
        internal static string GetSyncActionText(SyncActions _syncAction)
        {
            // Any value not listed falls to the default text.
            switch (_syncAction)
            {
                case SyncActions.AddToProject:
                    return "Add to Project";
                case SyncActions.AddToSitecore:
                    return "Add to Sitecore";
                case SyncActions.NoAction:
                    return "No Action";
                case SyncActions.RemoveFromProject:
                    return "Remove from Project";
                case SyncActions.UpdateProject:
                    return "Update Project";
                case SyncActions.UpdateSitecore:
                    return "Update Sitecore";
                case SyncActions.RemoveFromSitecore:
                    return "Remove from Sitecore";
                case SyncActions.Merge:
                    return "Merge";
                default:
                    return "* Unknown *";
            }
        }

        // Indicates to the browser pane what colored text, if any, should appear next to the node
        internal static Color GetSyncStatusColor(SyncStatuses _syncStatus)
        {
            // Both newer statuses are blue, both missing statuses red, and the rename and move
            // statuses gray like Different; Broken, Duplicate and any other value fall to purple.
            switch (_syncStatus)
            {
                case SyncStatuses.Same:
                    return Color.Green;
                case SyncStatuses.Different:
                    return Color.Gray;
                case SyncStatuses.ProjectNewer:
                    return Color.Blue;
                case SyncStatuses.SitecoreNewer:
                    return Color.Blue;
                case SyncStatuses.MissingInProject:
                    return Color.Red;
                case SyncStatuses.MissingInSitecore:
                    return Color.Red;
                case SyncStatuses.Renamed:
                case SyncStatuses.Moved:
                case SyncStatuses.MoveRename:
                    return Color.Gray;
                default:
                    return Color.Purple;
            }

        }

        // Display this text in the Syn Status column of the diff list
        internal static string GetSyncStatusText(SyncStatuses syncStatus)
        {
            // StatusText holds all eleven SyncStatuses values, so the fallback only appears for
            // integers cast to the enum outside that set.
            if (StatusText.ContainsKey(syncStatus))
                return StatusText[syncStatus];
            else
                return "* Unknown *";
        }

        /// <summary>
        /// Sets SyncStatus, LocalItem and SitecoreItem by comparing the project's serialized file
        /// with the item fetched from Sitecore. displayWarningMessages is shared across nodes by
        /// reference: once the user clears the check in a warning, later nodes only write to the
        /// Output window. Faults are told apart by substrings of their messages, and access and
        /// naming faults are rethrown to stop the whole run.
        /// </summary>
        internal void CompareToSitecore(TdsServiceSoapClient client, ref bool displayWarningMessages)
        {
            if (IsProjectRootNode)
                return;

            string localItemText = null;
            try
            {
                // Rows for items that exist only in Sitecore have no SitecoreItemNode, so
                // localItemText stays null for them.
                if (SitecoreItemNode != null)
                {
                    localItemText = File.ReadAllText(Path.Combine(_project.ProjectFolder, SitecoreItemNode.ItemNode.Item.EvaluatedInclude));
                }
            }
            catch (DirectoryNotFoundException)
            {
                localItemText = null;
            }
            catch (FileNotFoundException)
            {
                localItemText = null;
            }
            // An empty file is handled the same way as a missing one.
            if (localItemText == String.Empty)
                localItemText = null;

            byte[] remoteItemEncoded = null;
            // With the flag set, the local text becomes the remote bytes; this encodes
            // localItemText directly.
            if (QuickCheckCrcMatch)
            {
                remoteItemEncoded = Encoding.UTF8.GetBytes(localItemText);
            }
            else
            {
                try
                {
                    string remoteDatabase = null;
                    string remoteAccessGuid = null;
                    // The project's database and access GUID are read on the UI thread before the
                    // service call; the call itself runs on the calling thread.
                    Support.DispatchToUIThread(() =>
                    {
                        remoteDatabase = _project.SitecoreDatabase;
                        remoteAccessGuid = _project.SitecoreAccessGuid;
                    });
                    // Fetches by Sitecore path; CallServiceWrapper supplies the key argument to
                    // the lambda.
                    remoteItemEncoded = Support.CallServiceWrapper(client, _project, key => client.GetItem(key, remoteDatabase, remoteAccessGuid, _sitecorePath));
                }
                catch (FaultException fe)
                {
                    // Access faults clear the connector version cache and abort the whole
                    // comparison with UnauthorizedAccessException.
                    if (fe.Message.Contains("AccessDeniedException"))
                    {
                        Support.ClearConnectorVersionCache();
                        throw new UnauthorizedAccessException();
                    }
                    else if (fe.Message.Contains("Invalid Access Guid"))
                    {
                        Support.ClearConnectorVersionCache();
                        throw new UnauthorizedAccessException();
                    }
                    else if (!Support.CheckName(Caption, _sitecorePath))
                    {
                        Support.ClearConnectorVersionCache();
                        throw new NameException(string.Format(Resources.WarningIllegalCharacters, _sitecorePath));
                    }
                    else if (fe.Message.Contains("Duplicate item") && !fe.Message.Contains("not found"))
                    {
                        // Several items share this path: warn unless suppressed, log, mark
                        // Duplicate, and drop this node's child rows after unhooking their events.
                        if (displayWarningMessages)
                        {
                            bool showWarning = true;
                            Support.DispatchToUIThread(() =>
                            {
                                Support.ShowWarningMessage(
                                    string.Format(Resources.WarningDuplicatesFoundSyncWindow, _sitecorePath),
                                    MessageBoxButtons.OK,
                                    Resources.WarningContinueToShowCheck,
                                    ref showWarning,
                                    StaticSettings.PersistentSettingIds.DuplicatesSyncWindow);
                            });
                            displayWarningMessages = showWarning;
                        }

                        ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.WarningDuplicatesFoundSyncWindow, _sitecorePath));
                        SyncStatus = SyncStatuses.Duplicate;
                        remoteItemEncoded = null;
                        ReleaseChildEvents(this.Nodes);
                        this.Nodes.Clear();
                        return;
                    }
                    else if (!fe.Message.Contains("' not found."))
                    {
                        // The warning shows the fault's Actor when present, otherwise the fault
                        // message.
                        MessageFault mf = fe.CreateMessageFault();
                        if (displayWarningMessages)
                        {
                            bool showWarning = true;
                            Support.DispatchToUIThread(() =>
                            {
                                Support.ShowWarningMessage(
                                    string.Format(Resources.ExceptionDoingUpdatesToSitecore, _sitecorePath, String.IsNullOrEmpty(mf.Actor) ? fe.Message : mf.Actor),
                                    MessageBoxButtons.OK,
                                    Resources.WarningContinueToShowCheck,
                                    ref showWarning);
                            });
                            displayWarningMessages = showWarning;
                        }
                        ExtensibilitySupport.WriteExceptionToOutputWindow(fe);
                        return;
                    }
                    else
                    {
                        remoteItemEncoded = null;
                    }
                }
                catch (CommunicationException ce)
                {
                    // An empty array rather than null marks the Sitecore side as unreachable; it
                    // becomes Broken below.
                    remoteItemEncoded = new byte[0];
                    if (displayWarningMessages)
                    {
                        bool showWarning = true;
                        Support.DispatchToUIThread(() =>
                        {
                            Support.ShowWarningMessage(
                                string.Format(Resources.ExceptionCommunicationExceptionSyncing, _sitecorePath, ce.Message),
                                MessageBoxButtons.OK,
                                Resources.WarningContinueToShowCheck,
                                ref showWarning);
                        });
                        displayWarningMessages = showWarning;
                    }
                    ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ExceptionCommunicationExceptionSyncing, _sitecorePath, ce.Message);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ce);
                }
            }

            // No project file: a non-empty remote item gives MissingInProject, an empty one gives
            // Broken, and if neither side has the item the row is removed from the tree.
            if (localItemText == null)
            {
                if (remoteItemEncoded != null)
                {
                    if (remoteItemEncoded.Length == 0)
                    {
                        SyncStatus = SyncStatuses.Broken;
                        return;
                    }

                    string remoteItemText = Encoding.UTF8.GetString(remoteItemEncoded);
                    SitecoreItem = Factory.GetItem(remoteItemText);

                    SitecoreItem.RemoveLargeData();
                    SyncStatus = SyncStatuses.MissingInProject;
                    return;
                }
                else
                {
                    Remove();
                    return;
                }
            }

            // From here on the project file was read, so LocalItem is always set.
            LocalItem = Factory.GetItem(localItemText);
            bool foundUsingGuid = false;
            // The item was not found by path. When the parent's option resolves to
            // NoChildSynchronization, the local item's ID is tried next to detect a rename or move
            // in Sitecore, and any failure of that lookup means MissingInSitecore; otherwise it is
            // MissingInSitecore at once.
            if (remoteItemEncoded == null)
            {
                if (Parent != null && ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption == ChildItemSynchronizationOptions.NoChildSynchronization)
                {
                    try
                    {
                        remoteItemEncoded = Support.CallServiceWrapper(client, _project, key => client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.ID.ToString()));
                        foundUsingGuid = true;
                    }
                    catch (Exception)
                    {
                        SyncStatus = SyncStatuses.MissingInSitecore;
                        return;
                    }
                }
                else
                    SyncStatus = SyncStatuses.MissingInSitecore;
            }

            if (remoteItemEncoded != null)
            {
                // Empty bytes here come from the CommunicationException handler above.
                if (remoteItemEncoded.Length == 0)
                {
                    SyncStatus = SyncStatuses.Broken;
                }
                else
                {
                    // Decode the remote item
                    var remoteItemText = Encoding.UTF8.GetString(remoteItemEncoded);
                    SitecoreItem = Factory.GetItem(remoteItemText);
                    // Every parsed Sitecore item is recorded by ID and path in the project's known
                    // item cache.
                    Project.Cache.KnownItemCache.AddItemsToKnownList(new KnownItemCacheInfo
                    {
                        ItemId = SitecoreItem.ID,
                        Path = SitecoreItem.Path
                    });

                    // Skip any renamed or moved items we found using GUID and will be handled as a rename/move node.
                    // Otherwise do the compare on the item
                    if (SitecoreItem.Path.ToLower() != _sitecorePath.ToLower() && !foundUsingGuid)
                    {
                        // A path lookup that returned an item at another path, compared
                        // case-insensitively, counts as missing; the ID lookup is exempt because
                        // finding the item at a different path is its purpose.
                        SitecoreItem = null;
                        SyncStatus = SyncStatuses.MissingInSitecore;
                    }
                    else
                    {
                        // Compare the items
                        if (localItemText == remoteItemText
                            || _sitecoreItemNode.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
                            SyncStatus = SyncStatuses.Same;
                        else if (foundUsingGuid)
                        {
                            // Found by ID with the same parent property means only the name
                            // changed, so Renamed; a different parent drops the Sitecore copy and
                            // reports MissingInSitecore.
                            if (SitecoreItem.Properties["parent"] == LocalItem.Properties["parent"])
                                SyncStatus = SyncStatuses.Renamed;
                            else
                            {
                                // Same Guid, not named the same and not in the same place. This is a new version of this file,
                                // normally caused by a Rename.Reserialize in Sitecore
                                SitecoreItem = null;
                                SyncStatus = SyncStatuses.MissingInSitecore;
                            }
                        }
                        else
                            SyncStatus = SitecoreSyncTreeNode.CompareSitecoreFields(_project, LocalItem, SitecoreItem);
                    }
                    // SitecoreItem can be null here after the path or parent checks.
                    if (SitecoreItem != null)
                        SitecoreItem.RemoveLargeData();
                }
            }

            if (LocalItem != null)
                LocalItem.RemoveLargeData();
        }



        // This is for comparing fields on Items that have been pushed from VS and pulled from Sitecore
        // To determine what version is "newer", we examine the overwritten properties and ignore any differences
        // with those fields
        public static SyncStatuses CompareSitecoreFields(SitecoreProjectNode project, IItem localItem, IItem sitecoreItem)
        {
            // Make two dictionaries of all the fields, properties, and all attributes of those fields that we are interested in.
            Dictionary<string, string> localFields = new Dictionary<string, string>();
            // Builds two dictionaries keyed by Support.CreateFullyQualifiedFieldName: each field
            // value, plus ##TemplateName and each property under a #P# prefix. A field name that
            // repeats within one item throws SitecoreSyncException naming the side, and the
            // message uses the Sitecore item's path for both sides.
            foreach (Field f in localItem.Fields)
            {
                string fieldName = Support.CreateFullyQualifiedFieldName(f, true);
                if (localFields.ContainsKey(fieldName))
                    throw new SitecoreSyncException(
                        string.Format(Resources.DuplicateFieldsDuringSync,
                            Support.CreateFullyQualifiedFieldName(f, false),
                            sitecoreItem.Path,
                            "local"));

                localFields.Add(fieldName, f.Value);
            }
            // Template name and properties share the dictionary with the fields so one loop
            // compares them all; ComparableField and ComparableLanguage treat keys starting with #
            // separately.
            localFields.Add("##TemplateName", localItem.TemplateName);

            foreach (KeyValuePair<string, string> prop in localItem.Properties)
            {
                localFields.Add(String.Format("#P#{0}", prop.Key), prop.Value);
            }

            Dictionary<string, string> sitecoreFields = new Dictionary<string, string>();
            foreach (Field f in sitecoreItem.Fields)
            {
                string fieldName = Support.CreateFullyQualifiedFieldName(f, true);
                if (sitecoreFields.ContainsKey(fieldName))
                    throw new SitecoreSyncException(
                        string.Format(Resources.DuplicateFieldsDuringSync,
                            Support.CreateFullyQualifiedFieldName(f, false),
                            sitecoreItem.Path,
                            "sitecore"));

                sitecoreFields.Add(fieldName, f.Value);
            }
            sitecoreFields.Add("##TemplateName", sitecoreItem.TemplateName);
            foreach (KeyValuePair<string, string> prop in sitecoreItem.Properties)
            {
                sitecoreFields.Add(String.Format("#P#{0}", prop.Key), prop.Value);
            }


            // Flag a difference if a local fieldname is different.
            bool different = false;
            // Keys rejected by ComparableField or ComparableLanguage never count. Matching keys
            // are removed from sitecoreFields so the second loop sees only Sitecore keys with no
            // local counterpart. Values are compared after Trim, so leading and trailing
            // whitespace is ignored.
            foreach (string key in localFields.Keys)
            {
                if (ComparableField(project, key) && ComparableLanguage(project, key))
                {
                    if (sitecoreFields.ContainsKey(key))
                    {
                        if (sitecoreFields[key].Trim() != localFields[key].Trim())
                            different = true;
                        sitecoreFields.Remove(key);
                    }
                    else
                        different = true;
                }
                // Stops at the first difference without examining the remaining keys.
                if (different)
                    break;
            }

            // Now, flag a difference if a field in the other node does not exist in the dictionary.
            // This is done last to break out of the iteration quickly when possible.
            if (!different)
                foreach (string key in sitecoreFields.Keys)
                {
                    if (ComparableField(project, key) && ComparableLanguage(project, key))
                        different = true; 
                }

            // Which side is newer is decided only by Statistics.Updated. Example: a local Updated
            // earlier than Sitecore's gives SitecoreNewer; equal times give Different.
            if (different)
            {
                if (localItem.Statistics.Updated < sitecoreItem.Statistics.Updated)
                    return SyncStatuses.SitecoreNewer;
                else if (localItem.Statistics.Updated > sitecoreItem.Statistics.Updated)
                    return SyncStatuses.ProjectNewer;
                else
                    return SyncStatuses.Different;
            }

            // Release memory held by large properties
            localItem.RemoveLargeData();
            sitecoreItem.RemoveLargeData();
            return SyncStatuses.Same;
        }

        /// <summary>
        /// Names split on dots into exactly three parts are taken to carry a language in the middle
        /// part, and are ignored if that part, lowercased, is in SyncLanguagesToIgnore. Example:
        /// a.en.1 looks up en. Names starting with # or splitting into another number of parts are
        /// always comparable.
        /// </summary>
        private static bool ComparableLanguage(SitecoreProjectNode project, string fieldName)
        {
            if (!fieldName.StartsWith("#"))
            {
                string[] field = fieldName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (field.Length == 3)
                {
                    return project.SyncLanguagesToIgnore.Contains(field[1].ToLower()) == false;
                }
            }
            return true;
        }

        /// <summary>
        /// Cuts the name at the first dot before looking it up in lowercase in SyncFieldsToIgnore.
        /// Example: title.en.1 has length 10, so versionChars starts at -26, is replaced by the dot
        /// index 5, and the lookup uses title. Keys starting with # are looked up whole, and
        /// #P#created is always skipped, so creation time never counts as a difference.
        /// </summary>
        private static bool ComparableField(SitecoreProjectNode project, string fieldName)
        {
            if (!fieldName.StartsWith("#"))
            {
                int versionChars = fieldName.Length - 36;
                int languageSuffix = fieldName.IndexOf(".");
                if (versionChars > 0)
                {
                    if (languageSuffix > 0)
                        versionChars = languageSuffix;
                }
                else
                {
                    versionChars = languageSuffix;
                }

                if (versionChars > 0)
                    fieldName = fieldName.Substring(0, versionChars);
            }
            else if (fieldName.ToLower() == "#p#created")
                return false;

            return project.SyncFieldsToIgnore.Contains(fieldName.ToLower()) == false;
        }


        // This method does the actual work of doing a sync
        internal void DoSyncAction(ref bool applyToAll)
        {
            // Applies SyncAction for this node and resets it to NoAction and Same when a case
            // completes. applyToAll is shared by reference, so an apply-to-all choice in one
            // prompt skips later prompts. It starts by throwing SitecoreSyncAbortedException if
            // the linked project item was disposed while the sync window was open.
            IsNodeStillValid();
            TdsServiceSoapClient client = null;
            switch (SyncAction)
            {

                // If the user decided to do nothing, do nothing
                case SyncActions.NoAction:
                    return;

                // Update a local item from Sitecore
                case SyncActions.UpdateProject:
                case SyncActions.Merge:
                    // Only rename and move statuses rewrite project paths; other updates just call
                    // RefreshSitecoreInfo on the project item.
                    if (SyncStatus == SyncStatuses.Renamed || SyncStatus == SyncStatuses.Moved || SyncStatus == SyncStatuses.MoveRename)
                    {
                        // The project file must be editable or an exception is thrown; validity is
                        // checked again after the check-out, since the project may have changed
                        // meanwhile.
                        if (_project.QueryEditProjectFile(false))
                        {
                            IsNodeStillValid();
                            // Record all deleted nodes to remove from UI later
                            HashSet<SitecoreItemNode> deletedNodes = new HashSet<SitecoreItemNode>();
                            // Runs before any renaming, so items missing in Sitecore are excluded
                            // from the descendant updates below.
                            FindDeletedSitecoreNodes(this, deletedNodes);

                            // Before we pull down the new items, handle the case where this item is a new serialization of another item.
                            //(e.g. "Serialize" will make this .item from Rename.item)
                            // to avoid a conflict and overwritten file, we need to rename all local descendants to the new path immediately
                            UpdateAllNodesUnderItem(SitecoreItemNode,
                                Support.MakeSitecorePath(SitecoreItem.Path),
                                deletedNodes);

                            // Then delete the source and set the source path to this new name
                            DeleteExistingRenameTarget(SitecoreItem.Path);
                            // Unaliased or merely moved items get the Sitecore name plus
                            // serialization extension at a path under the parent row's project
                            // item, and any alias is cleared; aliased renamed items only update
                            // the aliased name.
                            if (String.IsNullOrEmpty(_sitecoreItemNode.Alias) || SyncStatus == SyncStatuses.Moved)
                            {
                                var renamedProjectPath = Support.BuildProjectPath(((SitecoreSyncTreeNode)Parent).SitecoreItemNode, SafeItem.Name);

                                SitecoreItemNode.SetEditLabel(SitecoreItem.Name + _project.GetSerializationFileExtension(), renamedProjectPath);
                                if (!string.IsNullOrEmpty(_sitecoreItemNode.Alias))
                                    _sitecoreItemNode.Alias = null;
                            }
                            else
                            {
                                _sitecoreItemNode.UpdatedAliasedName(SitecoreItem.Name);
                            }
                            _caption = SitecoreItem.Name;
                            SitecoreItemNode.RefreshSitecoreInfo();

                            // Now, recursively fix all descendent nodes
                            if (!RefreshAllNodesUnderItem(SitecoreItemNode,
                                Support.MakeSitecorePath(SitecoreItem.Path),
                                deletedNodes))
                            {
                                // Some kind of csproj creation error or missing item troubles occured.
                                // Inform the user to re-sync.
                                if (!applyToAll)
                                    Support.ShowMessage(
                                        string.Format(Resources.SyncResyncAfterRename, SitecoreItem.Path),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning,
                                        "Apply to all renames",
                                        ref applyToAll);

                            }
                            // Descendant rename or move rows set to UpdateProject were handled
                            // together with this node, so they are marked NoAction and Same and a
                            // later DoSyncAction on them does nothing.
                            SetChildMovesToNoAction(this);
                            SitecoreItemNode.FlagCodeGenerationChange(Actions.Update);

                            _project.SetProjectFileDirty(true);
                        }
                        else
                            throw new Exception(Resources.ExceptionCheckingOutProject);
                    }
                    else
                        SitecoreItemNode.RefreshSitecoreInfo();

                    break;

                // Add a new item into the project
                case SyncActions.AddToProject:
                    // The project path is built under the parent row's project item from the item
                    // name, and its folder is created on disk first.
                    if (_project.QueryEditProjectFile(false))
                    {
                        IsNodeStillValid();
                        string projectPath = Support.BuildProjectPath(((SitecoreSyncTreeNode)Parent).SitecoreItemNode, SafeItem.Name);
                        string fileName = Path.Combine(_project.ProjectFolder, projectPath);
                        string directory = Path.GetDirectoryName(fileName);
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                            Support.ProcessEvents();
                        }
                        SitecoreItemNode parentNodeToCloneOptionsFrom = ((SitecoreSyncTreeNode)Parent).SitecoreItemNode;
                        // A parent without a project item cannot hold the new item; the method
                        // returns and the node's action and status stay as they were.
                        if (parentNodeToCloneOptionsFrom == null)
                        {
                            Support.ShowMessage(
                                string.Format(Resources.SyncCantAddSitecoreItem, _sitecorePath),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            return;
                        }

                        // Resets the attributes of a file already at the target path, clearing
                        // read-only.
                        if (File.Exists(fileName))
                            File.SetAttributes(fileName, FileAttributes.Normal);
                        client = Support.GetTdsServiceSoapClient(_project, true);

                        // Reuses an existing project node for that file; otherwise one is created
                        // from the icon path with options cloned from the parent.
                        var child = _project.FindChild(fileName) as SitecoreItemNode;
                        if (child == null)
                        {
                            child = _project.CreateSitecoreItemNode(projectPath, _iconPath, parentNodeToCloneOptionsFrom);
                            Support.ProcessEvents();
                        }
                        else
                        {
                            child.RefreshSitecoreInfo();
                        }

                        // The child inherits KeepAllChildrenSynchronized only; other parent
                        // settings leave the child's setting as it was created.
                        if (parentNodeToCloneOptionsFrom.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                            child.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;

                        // set the linkage to the added node from this node;
                        _sitecoreItemNode = child;
                        // A NeverDeploy parent gives the child DeployOnce; any other deployment
                        // option is copied, and exclusions are copied as they are.
                        if (parentNodeToCloneOptionsFrom.ItemDeployment == ItemDeploymentOptions.NeverDeploy)
                            child.ItemDeployment = ItemDeploymentOptions.DeployOnce;
                        else
                            child.ItemDeployment = parentNodeToCloneOptionsFrom.ItemDeployment;
                        child.ExcludeItemFrom = parentNodeToCloneOptionsFrom.ExcludeItemFrom;
                        _project.SetProjectFileDirty(true);
                    }
                    else
                        throw new Exception(Resources.ExceptionCheckingOutProject);
                    break;

                // Update a Sitecore item from a local one
                case SyncActions.UpdateSitecore:
                case SyncActions.AddToSitecore:
                    client = Support.GetTdsServiceSoapClient(_project, true);

                    List<SitecoreItemNode> newNodes = new List<SitecoreItemNode>();
                    // If we are pushing a new item that happens to have the same path as an existing item in Sitecore
                    // check to see if it has a different guid. If so, the new item should replace the existing item.
                    if (SitecoreItem != null && SitecoreItem.ID != LocalItem.ID)
                    {
                        if (Support.ShowQuestionMessage(
                            string.Format(Resources.WarningIDConflict, HttpUtility.UrlDecode(SitecoreItemNode.SitecorePath)),
                            MessageBoxButtons.YesNo,
                            StaticSettings.PersistentSettingIds.YesNoIDConflict) == DialogResult.Yes)
                        {
                            // Recursively record which items are reparented. (If we don't, their structure will
                            // be recreated from disk instead of from Sitecore
                            MergeSitecoreChildren(client, newNodes, SitecoreItemNode, LocalItem.ID);
                        }
                        Support.CallServiceWrapper(client, _project, key => client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.SitecoreRecycle));
                    }
                    // The local item's ID and path go into the known item cache before loading.
                    Project.Cache.KnownItemCache.AddItemsToKnownList(new KnownItemCacheInfo
                    {
                        ItemId = LocalItem.ID,
                        Path = LocalItem.Path
                    });
                    // Pushes the raw file text, not the parsed LocalItem, to the path stored
                    // inside the local item.
                    string localItemText = File.ReadAllText(Path.Combine(_project.ProjectFolder, SitecoreItemNode.ItemNode.Item.EvaluatedInclude));
                    // LoadItem runs before PushReparentedChildren, so the item their rewritten
                    // parent IDs refer to is already in Sitecore when they are loaded.
                    Support.CallServiceWrapper(client, _project, key => client.LoadItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.Path, Encoding.UTF8.GetBytes(localItemText)));

                    // Recursively for each node that was reparented
                    PushReparentedChildren(client, newNodes);
                    break;

                case SyncActions.RemoveFromProject:
                    if (_project.QueryEditProjectFile(false))
                    {
                        IsNodeStillValid();
                        // With project children, removal asks once, or uses applyToAll, and then
                        // removes the whole subtree.
                        if (SitecoreItemNode.FirstChild != null)
                        {
                            if (applyToAll ||
                                Support.ShowQuestionMessage(
                                    string.Format(Resources.WarningRemoveChildren, HttpUtility.UrlDecode(SitecoreItemNode.ItemNode.Item.EvaluatedInclude)),
                                    MessageBoxButtons.YesNo,
                                    "Choose Yes for all deleted items",
                                    ref applyToAll, StaticSettings.PersistentSettingIds.YesNoRemoveChildren) == DialogResult.Yes)
                            {
                                RemoveNodeWithChildren();
                            }
                        }
                        else
                        {
                            // A leaf removes its project item and then its row.
                            SitecoreItemNode.Remove(true);
                            Remove();
                        }

                        Support.ProcessEvents();
                        _project.SetProjectFileDirty(true);
                    }
                    else
                        throw new Exception(Resources.ExceptionCheckingOutProject);
                    break;

                case SyncActions.RemoveFromSitecore:
                    client = Support.GetTdsServiceSoapClient(_project, true);
                    // Broken items are deleted outright rather than recycled.
                    if (SyncStatus == SyncStatuses.Broken)
                    {
                        Support.CallServiceWrapper(client, _project, key => client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.Delete));
                        Remove();
                    }
                    else if (Nodes.Count == 0)
                    {
                        // Leaf items go to the recycle bin unless RecursiveDeployAction is the
                        // string Delete.
                        DeleteActions deleteAction = DeleteActions.SitecoreRecycle;
                        if (_project.RecursiveDeployAction == "Delete")
                            deleteAction = DeleteActions.Delete;
                        Support.CallServiceWrapper(client, _project, key => client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, deleteAction));
                        Remove();
                    }
                    else
                    {
                        // Items with child rows need confirmation or applyToAll before the
                        // recursive delete.
                        if (applyToAll ||
                            Support.ShowQuestionMessage(
                                string.Format(Resources.WarningRemoveChildren, HttpUtility.UrlDecode(SitecorePath)),
                                MessageBoxButtons.YesNo,
                                "Choose Yes to all items removed from Sitecore",
                                ref applyToAll) == DialogResult.Yes)
                        {
                            RemoveSitecoreItemWithChildren(client);
                        }
                    }
                    break;
            }
            // Reached only when a case breaks; the early returns for NoAction and for a missing
            // parent item skip this reset.
            SyncAction = SyncActions.NoAction;
            SyncStatus = SyncStatuses.Same;
        }

        /// <summary>
        /// Walks this node and all descendants; each rename or move row whose action is
        /// UpdateProject is marked NoAction and Same, and every other row is left alone.
        /// </summary>
        private void SetChildMovesToNoAction(SitecoreSyncTreeNode currentNode)
        {
            if (currentNode.SyncStatus == SyncStatuses.Moved ||
                currentNode.SyncStatus == SyncStatuses.MoveRename ||
                currentNode.SyncStatus == SyncStatuses.Renamed)
            {
                if (currentNode.SyncAction == SyncActions.UpdateProject)
                {
                    currentNode.SyncAction = SyncActions.NoAction;
                    currentNode.SyncStatus = SyncStatuses.Same;
                }
            }
            foreach (SitecoreSyncTreeNode child in currentNode.Nodes)
            {
                SetChildMovesToNoAction(child);
            }
        }

        /// <summary>
        /// For each Sitecore child of parentNode's path, matches rows among this node's children by
        /// caption and adds their project items to newNodes, always before recursing, so parents
        /// precede descendants when PushReparentedChildren loads them. A non-null parentGuid is
        /// written into the project files by ReparentNode; null keeps the parent ID already in the
        /// file.
        /// </summary>
        private void MergeSitecoreChildren(TdsServiceSoapClient client, List<SitecoreItemNode> newNodes, SitecoreItemNode parentNode, Guid? parentGuid)
        {
            string sitecorePath = Support.MakeSitecorePath(parentNode.SitecorePath);
            // Calls GetChildren directly rather than through CallServiceWrapper.
            foreach (ChildItem child in client.GetChildren(_project.SitecoreDatabase, _project.SitecoreAccessGuid, sitecorePath))
            {
                foreach (SitecoreSyncTreeNode node in Nodes)
                {
                    // A child item exists in both trees. We need to see if the item was reparented in Sitecore.
                    if (node.Caption == child.Name)
                    {
                        // "pull" the item into the project to rebase the TDS generator
                        string projectPath = Support.MakeProjectItemPath(sitecorePath + '/' + child.Name, _project.GetSerializationFileExtension());
                        SitecoreItemNode newSitecoreNode = node.SitecoreItemNode;
                        // Project-bound actions are cancelled: the row's project item, created
                        // here from the Sitecore child if missing, is instead pushed to Sitecore
                        // under the new parent.
                        if (node.SyncAction == SyncActions.AddToProject || node.SyncAction == SyncActions.UpdateProject)
                        {
                            node.SyncAction = SyncActions.NoAction;
                            node.SyncStatus = SyncStatuses.Same;
                            if (newSitecoreNode == null)
                            {
                                try
                                {
                                    var childPath = Support.BuildProjectPath(parentNode, child.Name);
                                    // Note - set Deployment options and ChildItemSynchronization here.
                                    newSitecoreNode = _project.CreateSitecoreItemNode(childPath, child.Icon, parentNode);
                                    newNodes.Add(newSitecoreNode);
                                    if (parentGuid.HasValue)
                                        ReparentNode(newSitecoreNode, parentGuid.Value);
                                }
                                catch (FaultException fe)
                                {
                                    // Sitecore seems to be returning items that look OK, but aren't.
                                    Support.ClearConnectorVersionCache();
                                    ExtensibilitySupport.WriteExceptionToOutputWindow(fe);
                                    MessageFault mf = fe.CreateMessageFault();
                                    // A fault while creating the project item is reported and that
                                    // child skipped; projectPath serves only this message.
                                    Support.ShowMessage(string.Format(Resources.ExceptionGettingSitecoreItems, string.IsNullOrEmpty(mf.Actor) ? fe.Message : mf.Actor, projectPath), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    continue;
                                }
                                // Newly created items keep all children synchronized and copy
                                // deployment and exclusion from parentNode.
                                newSitecoreNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                                newSitecoreNode.ItemDeployment = parentNode.ItemDeployment;
                                newSitecoreNode.ExcludeItemFrom = parentNode.ExcludeItemFrom;
                            }
                            else
                            {
                                newNodes.Add(newSitecoreNode);
                                if (parentGuid.HasValue)
                                    ReparentNode(newSitecoreNode, parentGuid.Value);
                            }
                        }
                        else if (node.SyncAction == SyncActions.UpdateSitecore)
                        {
                            // A row already headed to Sitecore that has a Sitecore copy recurses
                            // with its own local ID as its children's parent and is marked done;
                            // without a copy it becomes AddToSitecore and falls through to the
                            // recursion with a null parent ID.
                            newNodes.Add(newSitecoreNode);
                            if (node.SitecoreItem != null)
                            {
                                node.MergeSitecoreChildren(client, newNodes, newSitecoreNode, node.LocalItem.ID);
                                node.SyncAction = SyncActions.NoAction;
                                node.SyncStatus = SyncStatuses.Same;
                                continue;
                            }
                            else
                            {
                                node.SitecoreItem = null;
                                node.SyncAction = SyncActions.AddToSitecore;
                            }
                        }
                        else if (node.SyncStatus == SyncStatuses.Same)
                        {
                            // This, or recursively an ancestor, has been moved to a new location by Sitecore
                            // Remember that this node is being reparented.
                            newNodes.Add(newSitecoreNode);
                            // An unchanged row recurses with its local ID when a Sitecore copy
                            // exists; otherwise it falls through to the recursion with no parent
                            // ID.
                            if (node.SitecoreItem != null)
                            {
                                node.MergeSitecoreChildren(client, newNodes, newSitecoreNode, node.LocalItem.ID);
                                continue;
                            }
                        }
                        // Reached by project-bound rows and the fall-through cases; passing null
                        // leaves the children's parent lines untouched.
                        if (newSitecoreNode != null)
                            node.MergeSitecoreChildren(client, newNodes, newSitecoreNode, null);
                    }
                }
            }
        }

        // Reparents a node to a new sitecore parent.
        private void ReparentNode(SitecoreItemNode childNode, Guid parentGuid)
        {
            // read file, replace guid, writefile
            string fullPath = Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(childNode.ItemNode.Item.EvaluatedInclude, _project.GetSerializationFileExtension()));
            // The files must be checked out; their attributes are then reset to Normal before
            // rewriting, and a refused check-out throws.
            if (childNode.QueryEditFiles())
            {
                File.SetAttributes(fullPath, FileAttributes.Normal);
            }
            else
            {
                throw new Exception(Resources.ExceptionCheckingOutItem);
            }
            string serializationText = File.ReadAllText(fullPath);
            // Rewrites the parent line in the project's format: the Item format expects parent:
            // {GUID} in uppercase braced form, the other expects Parent: "guid" in lowercase
            // hyphenated form. In Multiline mode the .NET $ matches before \n only, so \r is
            // matched and written back explicitly to keep CRLF endings; lines ending in a bare \n
            // are not matched.
            if (_project.SerializationFormat == SerializationFormats.Item)
            {
                serializationText = Regex.Replace(serializationText,
                    @"^parent: {[0123456789abcdefABCDEF-]+}\r$",
                    "parent: " + parentGuid.ToString("B").ToUpper() + "\r",
                    RegexOptions.Multiline);
            }
            else
            {
                serializationText = Regex.Replace(serializationText,
                    "^Parent: \"[0123456789abcdefABCDEF-]+\"\\r$",
                    "Parent: \"" + parentGuid.ToString("D").ToLower() + "\"\r",
                    RegexOptions.Multiline);
            }
            File.WriteAllText(fullPath, serializationText);

        }


        /// <summary>
        /// Loads each collected item's file text into Sitecore at its item node's Sitecore path, in
        /// list order, so parents are loaded before their descendants.
        /// </summary>
        private void PushReparentedChildren(TdsServiceSoapClient client, List<SitecoreItemNode> newNodes)
        {
            foreach (SitecoreItemNode node in newNodes)
            {
                string itemText = File.ReadAllText(Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(node.ItemNode.Item.EvaluatedInclude, _project.GetSerializationFileExtension())));
                Support.CallServiceWrapper(client, _project, key => client.LoadItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, Support.MakeSitecorePath(node.SitecorePath), Encoding.UTF8.GetBytes(itemText)));
            }
        }

        // User could have worked on the project or the item while composing
        private void IsNodeStillValid()
        {
            // Called at the start of DoSyncAction and again after each check-out; a disposed
            // linked item node aborts the sync.
            if (SitecoreItemNode != null && SitecoreItemNode.IsDisposed)
                throw new SitecoreSyncAbortedException(Resources.TDSProjectStateChanged);
        }


        // If a project item already exists at the rename/move target path (most likely created from a recent rename/move),
        // we should make sure it is deleted before we start the actual sync. Otherwise it will cause confusion later
        // if another serialize is done at a later time. It also won't matter anyway for the sync as the .item file
        // is already in the correct final state that Sitecore put it in.
        private void DeleteExistingRenameTarget(string path)
        {
            // Looks up the project node by the full file path built from the Sitecore path and the
            // serialization extension; nothing happens if there is none.
            SitecoreItemNode existingNode = _project.FindChild(Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(path, _project.GetSerializationFileExtension()))) as SitecoreItemNode;
            if (existingNode != null)
                existingNode.Remove(true);
        }

        // Recursively calls itself. 
        // Adds to the deletedNodes list (MUST pass this in with a new HashSet) to record which
        // items can be ignored later.
        private void FindDeletedSitecoreNodes(SitecoreSyncTreeNode current, HashSet<SitecoreItemNode> deletedNodes)
        {
            // Depth-first, adds the project item of every descendant row marked MissingInSitecore,
            // plus any project child of a node's item whose caption matches none of that node's
            // rows. The second step is skipped for rename and move rows.
            HashSet<string> existingNames = new HashSet<string>();
            foreach (SitecoreSyncTreeNode node in current.Nodes)
            {
                if (node.SyncStatus == SyncStatuses.MissingInSitecore)
                    deletedNodes.Add(node.SitecoreItemNode);
                if (!existingNames.Contains(node.Caption))
                    existingNames.Add(node.Caption);
                FindDeletedSitecoreNodes(node, deletedNodes);
            }
            if (current.SitecoreItemNode != null && current.SyncStatus != SyncStatuses.Renamed && current.SyncStatus != SyncStatuses.Moved && current.SyncStatus != SyncStatuses.MoveRename)
            {
                SitecoreItemNode child = current.SitecoreItemNode.FirstChild as SitecoreItemNode;
                while (child != null)
                {
                    if (!existingNames.Contains(child.Caption) && !deletedNodes.Contains(child))
                    {
                        deletedNodes.Add(child);
                    }
                    child = child.NextSibling as SitecoreItemNode;
                }
            }
        }

        // Recursively calls itself.
        // Calls a method to deal with all child nodes under this item.
        // Finally, it touches this node's serialization file to update the last save date, so the next sync
        // won't break.
        private void UpdateAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
        {
            // Walks the project item subtree depth-first, skipping deleted items and their
            // descendants, and calls QueryEditFiles on each item after its children.
            SitecoreItemNode child = parent.FirstChild as SitecoreItemNode;
            while (child != null)
            {
                if (!deletedNodes.Contains(child))
                {
                    string localChildPath = parentPath + "/" + (child.CurrentSitecoreItemName ?? child.Caption);
                    UpdateAllNodesUnderItem(child, localChildPath, deletedNodes);
                }

                child = child.NextSibling as SitecoreItemNode;
            }
            parent.QueryEditFiles();
        }


        // Recursively calls itself.
        // Refreshes the Sitecore information of all child nodes under this item.
        private bool RefreshAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
        {
            // Refreshes every child item, descendants first; recursion skips deleted items, but
            // their own refresh still runs. A FaultException clears the connector version cache
            // and makes the result false, and &= keeps one false for the whole tree so the caller
            // can tell the user to resync.
            bool returnValue = true;
            SitecoreItemNode child = parent.FirstChild as SitecoreItemNode;

            while (child != null)
            {
                if (!deletedNodes.Contains(child))
                {
                    string localChildPath = parentPath + "/" + (child.CurrentSitecoreItemName ?? child.Caption);
                    returnValue &= RefreshAllNodesUnderItem(child, localChildPath, deletedNodes);
                }
                try
                {
                    child.RefreshSitecoreInfo();
                }
                catch (FaultException)
                {
                    // Sitecore sometimes gives an error here even though it has updated the file system and
                    // the project file. (Sitecore bug)
                    Support.ClearConnectorVersionCache();
                    returnValue = false;
                }

                child = child.NextSibling as SitecoreItemNode;
            }

            return returnValue;
        }


        // This method recursively removes this item and all child items (in Sitecore) that don't 
        // exist in VS.
        private void RemoveSitecoreItemWithChildren(TdsServiceSoapClient client)
        {
            // Deletes the subtree bottom-up: each child row is set to NoAction and removed first,
            // then this item is deleted with the project's delete action and its row removed. The
            // child list is copied because Remove changes Nodes during the loop.
            IsNodeStillValid();
            if (client == null)
                throw new SitecoreSyncException(Resources.InvalidServiceReference);

            // Recurse first
            foreach (SitecoreSyncTreeNode node in Nodes.Cast<SitecoreSyncTreeNode>().ToList())
            {
                if (node != null)
                {
                    node.SyncAction = SyncActions.NoAction;
                    node.RemoveSitecoreItemWithChildren(client);
                }
            }

            // Now delete this node
            if (_project == null)
            {
                throw new SitecoreSyncException(Resources.InvalidProjectReference);
            }
            DeleteActions deleteAction = DeleteActions.SitecoreRecycle;
            if (_project.RecursiveDeployAction == "Delete")
                deleteAction = DeleteActions.Delete;
            Support.CallServiceWrapper(client, _project, key => client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, deleteAction));
            Remove();
        }

        /// <summary>
        /// Copies the child list for the same reason, removes descendants first, then removes this
        /// project item only if it is still attached to a parent, and finally removes the row.
        /// </summary>
        private void RemoveNodeWithChildren()
        {
            List<SitecoreSyncTreeNode> children = new List<SitecoreSyncTreeNode>();
            foreach (SitecoreSyncTreeNode node in Nodes)
            {
                children.Add(node);
            }
            foreach (SitecoreSyncTreeNode child in children)
            {
                child.RemoveNodeWithChildren();
            }
            if (SitecoreItemNode.Parent != null)
                SitecoreItemNode.Remove(true);
            Remove();
        }




        // Sets the local item status to renamed
        internal void SetRenameLocal(IItem localItem)
        {
            // A rename after an earlier move becomes MoveRename, otherwise Renamed; SetMoveLocal
            // and the Sitecore variants combine the same way, so a move then a rename, or a rename
            // then a move, both end at MoveRename.
            LocalItem = localItem;
            if (SyncStatus == SyncStatuses.Moved)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Renamed;
        }

        // Sets the local item status to moved
        internal void SetMoveLocal(IItem localItem)
        {
            LocalItem = localItem;
            if (SyncStatus == SyncStatuses.Renamed)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Moved;
        }


        // Sets the sitecore item status to renamed
        internal void SetRenameSitecore(IItem sitecoreItem)
        {
            // Same combination as SetRenameLocal, but stores the Sitecore copy.
            SitecoreItem = sitecoreItem;
            if (SyncStatus == SyncStatuses.Moved)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Renamed;
        }

        // Sets the Sitecore item status to moved
        internal void SetMoveSitecore(IItem sitecoreItem)
        {
            SitecoreItem = sitecoreItem;
            if (SyncStatus == SyncStatuses.Renamed)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Moved;
        }

        /// <summary>
        /// The setter unsubscribes from the previous item node's replacement event before
        /// subscribing to the new one, so the node never listens twice.
        /// </summary>
        public SitecoreItemNode SitecoreItemNode
        {
            get { return _sitecoreItemNode; }
            set
            {
                if (_sitecoreItemNode != null)
                {
                    // Make sure we don't get notified if the old SIN replaces itself
                    _sitecoreItemNode.RaiseSitecoreItemNodeReplaced -= HandleSitecoreItemNodeReplaced;
                }
                if (value != null)
                {
                    _sitecoreItemNode = value;
                    // Listen for events when this SIN replaces itself.
                    _sitecoreItemNode.RaiseSitecoreItemNodeReplaced += HandleSitecoreItemNodeReplaced;
                }
            }
        }

        // When our SIN replaces itself, ensure this SIN get the notification
        void HandleSitecoreItemNodeReplaced(object sender, SitecoreItemNode.SitecoreItemNodeReplacedEventArgs e)
        {
            // Follows the replacement node, which also moves the subscription to it.
            SitecoreItemNode = e.NewNode;
        }
        
        // When being disposed, stop listening to events because we may or may not be replaced.
        public void ReleaseEvents()
        {
            // Passing null through the setter unhooks the replacement event handler.
            SitecoreItemNode = null;
        }
        /// <summary>
        /// Hides TreeNode.Remove, so only calls made through a SitecoreSyncTreeNode reference
        /// unhook events before removal.
        /// </summary>
        public new void Remove()
        {
            ReleaseEvents();
            base.Remove();
        }

        /// <summary>
        /// Unhooks every descendant, deepest first, without removing any; CompareToSitecore clears
        /// the collection afterwards.
        /// </summary>
        private static void ReleaseChildEvents(TreeNodeCollection nodes)
        {
            foreach (SitecoreSyncTreeNode child in nodes)
            {
                ReleaseChildEvents(child.Nodes);
                child.ReleaseEvents();
            }
        }

        /// <summary>
        /// Re-reads LocalItem from the project file; returns without change when the project folder
        /// or the linked item is missing, and keeps the old LocalItem if the file no longer exists.
        /// </summary>
        public void ReloadLocalItem()
        {
            if (string.IsNullOrEmpty(_project.ProjectFolder) || 
                SitecoreItemNode == null || 
                SitecoreItemNode.ItemNode == null || 
                SitecoreItemNode.ItemNode.Item == null)
                return;
            string fileName = Path.Combine(_project.ProjectFolder, SitecoreItemNode.ItemNode.Item.EvaluatedInclude);
            if (File.Exists(fileName))
            {
                string localItemText = File.ReadAllText(fileName);
                LocalItem = Factory.GetItem(localItemText);
            }
        }

        /// <summary>
        /// Fetches by path, then by the local item's ID if the path gave nothing; exceptions from
        /// either GetItem are swallowed inside the callback. Null or empty bytes clear
        /// SitecoreItem.
        /// </summary>
        public void ReloadSitecoreItem(TdsServiceSoapClient client)
        {
            byte[] remoteItemEncoded = Support.CallServiceWrapper(client, _project, key =>
            {
                byte[] itemTemp = null;
                try
                {
                    itemTemp = client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath);
                }
                catch (Exception)
                { }

                if (itemTemp == null && LocalItem != null)
                {
                    try
                    {
                        itemTemp = client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.ID.ToString());
                    }
                    catch (Exception)
                    { }
                }
                return itemTemp;
            });

            if (remoteItemEncoded != null && remoteItemEncoded.Length > 0)
            {
                string remoteItemText = Encoding.UTF8.GetString(remoteItemEncoded);
                SitecoreItem = Factory.GetItem(remoteItemText);
            }
            else
            {
                SitecoreItem = null;
            }
        }
    }
}
