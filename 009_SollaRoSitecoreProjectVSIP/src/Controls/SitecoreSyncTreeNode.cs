/*
 * Shows one Sitecore item as a row in a WinForms sync tree, comparing the project's serialized
 * item file with the item in the Sitecore database through the TDS SOAP service. CompareToSitecore
 * reads both copies, parses them and sets SyncStatus. A SyncAction is then chosen, and
 * DoSyncAction carries it out by writing files, changing project nodes or calling
 * LoadItem/DeleteItem, then resets the row to NoAction and Same unless it returns early or throws.
 * DrawNode paints the caption, status and action columns from that state. Rows bound to a
 * SitecoreItemNode subscribe to its replacement event so they follow a replaced node, and Remove
 * drops that subscription before the row leaves the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using SollaRo.SitecoreProject.VSIP.CodeGeneration;
using System.Drawing;
using System.Web;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using System.ServiceModel;
using SollaRo.SitecoreCommon.Diagrammer.ViewModel;
using System.Text.RegularExpressions;
using SollaRo.SitecoreCommon.Data.Fields;
using OutputWindow = SollaRo.SitecoreProject.VSIP.Utils.OutputWindow;
using Support = SollaRo.SitecoreProject.VSIP.Utils.Support;
using SollaRo.SitecoreCommon.Data;
using SSC = SollaRo.SitecoreCommon;


namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// Tree row that holds the project copy (LocalItem) and the Sitecore copy (SitecoreItem) of one
    /// item, the comparison result and the chosen action; child rows mirror child items, and
    /// several members cast Parent back to this type.
    /// </summary>
    public class SitecoreSyncTreeNode : TreeNode
    {
        /// <summary>
        /// Action carried out by DoSyncAction; the label for each value comes from
        /// GetSyncActionText.
        /// </summary>
        internal enum SyncActions
        {
            NoAction = 0,
            UpdateSitecore = 1,
            UpdateProject = 2,
            AddToProject = 3,
            AddToSitecore = 4,
            RemoveFromProject = 5,
            RemoveFromSitecore = 6,
            Merge = 7
        }

        /// <summary>
        /// Result of comparing the project and Sitecore copies, set by CompareToSitecore, by the
        /// SetRename/SetMove methods and by DoSyncAction after it runs.
        /// </summary>
        internal enum SyncStatuses
        {
            Same = 0,
            Different = 1,
            SitecoreNewer = 2,
            ProjectNewer = 3,
            MissingInSitecore = 4,
            MissingInProject = 5,
            Broken = 6,
            Renamed = 7,
            Moved = 8,
            MoveRename = 9,
            Duplicate = 10
        }

        /// <summary>
        /// Project-side node for this item; rows built from a Sitecore path alone have none until
        /// AddToProject assigns one.
        /// </summary>
        SitecoreItemNode _sitecoreItemNode;

        /// <summary>
        /// Parsed from the project file; null when the item exists only in Sitecore.
        /// </summary>
        internal SSC.Data.Items.IItem LocalItem { get; private set; }
        /// <summary>
        /// Parsed from the service response; set to null again when a path or parent check rejects
        /// the match.
        /// </summary>
        internal SSC.Data.Items.IItem SitecoreItem { get; private set; }
        internal SyncStatuses SyncStatus { get; private set; }
        internal SyncActions SyncAction { get; set; }

        /// <summary>
        /// Only read here; its setter is private and no shown member assigns it.
        /// </summary>
        internal bool Enabled { get; private set; }
        /// <summary>
        /// Masked rows draw their text, icon and status in faded colours unless the row is checked.
        /// </summary>
        internal bool Masked { get; set; }
        internal bool Excluded { get; set; }

        /// <summary>
        /// Sitecore path sent to GetItem and DeleteItem for this row.
        /// </summary>
        string _sitecorePath;
        string _iconPath;
        string _caption;
        SitecoreProjectNode _project;

        /// <summary>
        /// Taken from SitecoreItemNode's path through MakeSitecorePath, or from the path passed to
        /// the second constructor.
        /// </summary>
        internal string SitecorePath { get { return _sitecorePath; } }
        internal string Caption { get { return _caption; } }
        /// <summary>
        /// Prefers the project copy and falls back to the Sitecore copy, so rows missing on one
        /// side still give a name.
        /// </summary>
        internal SSC.Data.Items.IItem SafeItem { get { return LocalItem ?? SitecoreItem; } }
        /// <summary>
        /// Walks up the tree until a row bound to a project node is found and returns that node's
        /// child-sync option; a root row with no node gives NoChildSynchronization. Each parent is
        /// cast to SitecoreSyncTreeNode, so a parent of another TreeNode type throws
        /// InvalidCastException.
        /// </summary>
        internal ChildItemSynchronizationOptions NodeSynchronizationOption
        {
            get
            {
                if (SitecoreItemNode != null)
                    return SitecoreItemNode.ChildItemSynchronization;
                if (Parent != null)
                    return ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption;
                return ChildItemSynchronizationOptions.NoChildSynchronization;
            }
        }

        /// <summary>
        /// Builds a row from an existing project node, taking path, icon metadata, caption and
        /// owning project from it; SyncStatus stays at its default, Same, until CompareToSitecore
        /// runs.
        /// </summary>
        public SitecoreSyncTreeNode(SitecoreItemNode sitecoreItemNode)
        {
            // Goes through the property setter so the replacement event is subscribed.
            SitecoreItemNode = sitecoreItemNode;
            _sitecorePath = Support.MakeSitecorePath(sitecoreItemNode.SitecorePath);
            _iconPath = sitecoreItemNode.ItemNode.GetMetadata("Icon");
            _caption = sitecoreItemNode.Caption;
            _project = sitecoreItemNode.ProjectMgr as SitecoreProjectNode;
            Text = sitecoreItemNode.Caption;

        }

        /// <summary>
        /// Builds a row for an item known only by its Sitecore path, so it starts as
        /// MissingInProject with no action and no project node.
        /// </summary>
        public SitecoreSyncTreeNode(SitecoreProjectNode project, string path, string icon)
        {
            _project = project;
            _iconPath = icon;
            _sitecorePath = path;
            // Caption is the last path segment without a trailing ".item"; for example
            // "/sitecore/content/Home.item" gives "Home", and a path with no slash keeps the whole
            // text because LastIndexOf returns -1.
            _caption = path.Substring(path.LastIndexOf("/") + 1);
            if (_caption.EndsWith(".item"))
                _caption = _caption.Substring(0, _caption.Length - ".item".Length);
            SyncAction = SyncActions.NoAction;
            SyncStatus = SyncStatuses.MissingInProject;
        }

        /// <summary>
        /// Owner-draw handler: fills the row background across the whole client width, draws the
        /// icon, caption, status and action columns, and a dotted focus rectangle. Any drawing
        /// exception is caught and its message is painted in red over the row so the tree keeps
        /// drawing.
        /// </summary>
        public void DrawNode(SyncWithSitecore owner, object sender, DrawTreeNodeEventArgs e)
        {
            System.Windows.Forms.TreeView tv = sender as System.Windows.Forms.TreeView;
            // The background rectangle runs from the node's left edge to the right edge of the
            // view, not just across the text bounds.
            Rectangle backDrawRect = new Rectangle(e.Bounds.Left, e.Bounds.Top, tv.ClientSize.Width - e.Bounds.Left, e.Bounds.Height);

            // Nodes with negative bounds are not drawn at all.
            if (e.Bounds.X < 0 || e.Bounds.Y < 0)
                return;

            Brush backBrush, textBrush;

            // Checked rows use the caption colours; unchecked masked rows get a faded brush from
            // GetMaskedBrush, which the finally block disposes.
            if (Checked)
            {
                backBrush = SystemBrushes.ActiveCaption;
                textBrush = SystemBrushes.ActiveCaptionText;
            }
            else
            {
                backBrush = SystemBrushes.Window;
                if (Masked)
                    textBrush = Support.GetMaskedBrush(SystemBrushes.WindowText, backBrush);
                else
                    textBrush = SystemBrushes.WindowText;
            }

            try
            {
                e.Graphics.FillRectangle(backBrush, backDrawRect);

                // The icon is drawn square, as wide as the row is high, at the node's left edge.
                if (!string.IsNullOrEmpty(_iconPath))
                {
                    SitecoreProjectNode proj = _project as SitecoreProjectNode;

                    Rectangle iconRect = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Height, e.Bounds.Height);

                    // The cache is asked for the icon with the project's Sitecore web URL; a null
                    // image skips drawing, and the image is disposed after use.
                    using (Image icon = Utils.SitecoreIconCache.GetIcon(proj, null, proj.SitecoreWebUrl, _iconPath))
                    {
                        if (icon != null)
                        {
                            e.Graphics.DrawImage(icon, iconRect);
                            // Masked, unchecked icons are covered by the window colour at alpha
                            // 192 of 255, fading them; Color.White is used when the window brush
                            // is not a SolidBrush.
                            if (Masked && !Checked)
                            {
                                Color bkgd;
                                if (SystemBrushes.Window is SolidBrush)
                                    bkgd = ((SolidBrush)SystemBrushes.Window).Color;
                                else
                                    bkgd = Color.White;

                                using (SolidBrush sb = new SolidBrush(Color.FromArgb(192, bkgd.R, bkgd.G, bkgd.B)))
                                    e.Graphics.FillRectangle(sb, iconRect);
                            }
                        }
                    }
                }

                // Status column is 125 pixels wide and starts 250 pixels from the right edge, but
                // never left of x = 300; for example a right edge of 800 puts status at 550 to 675
                // and the action column at 675 to 800, while a right edge of 400 puts status at
                // 300.
                Rectangle iconPlusStatRect = new Rectangle(Math.Max(backDrawRect.Right - 250, 300), backDrawRect.Top, 125, backDrawRect.Height);
                // Caption starts one row-height plus 2 pixels in, leaving room for the icon.
                Rectangle captionRect = new Rectangle(backDrawRect.Left + backDrawRect.Height + 2, backDrawRect.Top, iconPlusStatRect.Left, backDrawRect.Height);

                // Excluded rows add the Excluded resource text and use the owner's italic font.
                if (Excluded)
                    e.Graphics.DrawString(_caption + " " + Resources.Excluded, owner.ItalicTreeNodeFont, textBrush, captionRect);
                else
                    e.Graphics.DrawString(_caption, tv.Font, textBrush, captionRect);

                // Rows with status Same show nothing in the status or action columns, so the green
                // from GetSyncStatusColor never appears here.
                if (SyncStatus != SyncStatuses.Same)
                {
                    // On checked rows the status uses the caption text brush, not the status
                    // colour, so it stays readable on the highlight.
                    if (Checked)
                        e.Graphics.DrawString(GetSyncStatusText(SyncStatus), tv.Font, textBrush, iconPlusStatRect);
                    else
                    {
                        if (Masked)
                        {
                            using (Brush mb = Support.GetMaskedBrush(GetSyncStatusColor(SyncStatus), backBrush))
                                e.Graphics.DrawString(GetSyncStatusText(SyncStatus), tv.Font, mb, iconPlusStatRect);
                        }
                        else
                        {
                            using (Brush statBr = new SolidBrush(GetSyncStatusColor(SyncStatus)))
                                e.Graphics.DrawString(GetSyncStatusText(SyncStatus), tv.Font, statBr, iconPlusStatRect);
                        }
                    }
                    // Duplicate rows show a status but no action column.
                    if (SyncStatus != SyncStatuses.Duplicate)
                    {
                        Rectangle actionRect = new Rectangle(iconPlusStatRect.Left + 125, backDrawRect.Top, 125, backDrawRect.Height);
                        e.Graphics.DrawString(GetSyncActionText(SyncAction), tv.Font, textBrush, actionRect);
                    }
                }

                // The focus rectangle is shrunk by one pixel so its right and bottom edges fall
                // inside the row.
                if ((e.State & TreeNodeStates.Focused) != 0)
                {
                    using (Pen focusPen = new Pen(Color.Black))
                    {
                        focusPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                        Rectangle focusBounds = new Rectangle(backDrawRect.Left, backDrawRect.Top, backDrawRect.Width, backDrawRect.Height);
                        focusBounds.Size = new Size(focusBounds.Width - 1, focusBounds.Height - 1);
                        e.Graphics.DrawRectangle(focusPen, focusBounds);
                    }
                }
            }
            catch (Exception ex)
            {
                // Repaints the background before the error text so it does not overlap partly
                // drawn content.
                e.Graphics.FillRectangle(backBrush, backDrawRect);
                string msg = string.Format("Exception {0}({1})", ex.Message, ex.GetType().Name);

                e.Graphics.DrawString(msg, tv.Font, Brushes.Red, backDrawRect);
            }
            finally
            {
                // Only the brush made by GetMaskedBrush is disposed; the shared SystemBrushes
                // objects must not be disposed.
                if (textBrush != null && !Checked && Masked)
                    textBrush.Dispose();
            }
        }

        /// <summary>
        /// Maps an action to its column label; a value outside the enum returns "* Unknown *".
        /// </summary>
        internal static string GetSyncActionText(SyncActions _syncAction)
        {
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

        /// <summary>
        /// Status colour for the status column: Broken, Duplicate and undefined values fall to the
        /// default purple.
        /// </summary>
        private Color GetSyncStatusColor(SyncStatuses _syncStatus)
        {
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

        /// <summary>
        /// Maps a status to its column label; a value outside the enum returns "* Unknown *".
        /// </summary>
        internal static string GetSyncStatusText(SyncStatuses _syncStatus)
        {
            switch (_syncStatus)
            {
                case SyncStatuses.Same:
                    return "Same";
                case SyncStatuses.Different:
                    return "Different";
                case SyncStatuses.ProjectNewer:
                    return "Project item Newer";
                case SyncStatuses.SitecoreNewer:
                    return "Sitecore item Newer";
                case SyncStatuses.MissingInProject:
                    return "Missing in Project";
                case SyncStatuses.MissingInSitecore:
                    return "Missing in Sitecore";
                case SyncStatuses.Broken:
                    return "Broken";
                case SyncStatuses.Duplicate:
                    return "Duplicate";
                case SyncStatuses.Moved:
                    return "Moved";
                case SyncStatuses.MoveRename:
                    return "Move & Rename";
                case SyncStatuses.Renamed:
                    return "Renamed";
                default:
                    return "* Unknown *";
            }
        }

        /// <summary>
        /// Fills LocalItem and SitecoreItem and sets SyncStatus by fetching the project file and
        /// the Sitecore item by path; it may remove this row from the tree or clear its children.
        /// When the path lookup fails and the parent does not sync children, it retries by the
        /// local item's ID to spot a rename. Access errors are thrown as
        /// UnauthorizedAccessException.
        /// </summary>
        internal void CompareToSitecore(TdsServiceSoapClient client)
        {
            string projectText = null;
            try
            {
                // A missing folder, missing file or empty file all count as no project copy; other
                // IO errors propagate.
                if (SitecoreItemNode != null)
                    projectText = System.IO.File.ReadAllText(Path.Combine(_project.ProjectFolder, HttpUtility.UrlDecode(SitecoreItemNode.ItemNode.Item.Include)));
            }
            catch (DirectoryNotFoundException)
            {
                projectText = null;
            }
            catch (FileNotFoundException)
            {
                projectText = null;
            }
            if (projectText == string.Empty)
                projectText = null;

            byte[] sitecoreItemData = null;

            try
            {
                // Fetches the serialized item bytes by Sitecore path through the wrapper, which
                // supplies the key argument.
                sitecoreItemData = Support.CallServiceWrapper<byte[]>(client, _project, delegate(string key) { return client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath); });
            }
            catch (FaultException ex)
            {
                // Access-denied and invalid-guid faults clear the cached connector version and
                // abort the whole compare with UnauthorizedAccessException.
                if (ex.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                if (ex.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    throw new UnauthorizedAccessException();
                }
                else if (!ex.Message.Contains("' not found."))
                {
                    System.ServiceModel.Channels.MessageFault mf = ex.CreateMessageFault();
                    Support.ShowMessage(string.Format(Resources.ExceptionDoingUpdatesToSitecore, _sitecorePath,
                        string.IsNullOrEmpty(mf.Actor) ? ex.Message : mf.Actor), MessageBoxButtons.OK, MessageBoxIcon.None);
                    Support.WriteExceptionToOutputWindow(ex);
                    SyncStatus = SyncStatuses.Duplicate;
                    sitecoreItemData = null;
                    Nodes.Clear();
                    return;
                }
                else
                    sitecoreItemData = null;
            }

            // No project copy: an empty response is Broken, content is parsed as MissingInProject,
            // and if neither side has the item the row is removed from the tree.
            if (projectText == null)
            {
                if (sitecoreItemData != null)
                {
                    if (sitecoreItemData.Length == 0)
                        SyncStatus = SyncStatuses.Broken;
                    else
                    {
                        string sitecoreText = System.Text.Encoding.UTF8.GetString(sitecoreItemData);
                        SitecoreItem = SSC.Data.Factory.GetItem(sitecoreText);
                        // RemoveLargeData is called on each parsed copy before the method returns,
                        // here and below.
                        SitecoreItem.RemoveLargeData();

                        SyncStatus = SyncStatuses.MissingInProject;
                    }

                    return;
                }
                else
                {
                    Remove();
                    return;
                }
            }

            // Past this point a project copy exists, so every outcome keeps LocalItem set.
            LocalItem = SSC.Data.Factory.GetItem(projectText);

            // Set when the Sitecore copy was found by ID rather than path, which allows the path
            // check below to differ and leads to the rename test.
            bool keepSyncItemData = false;

            if (sitecoreItemData == null)
            {
                // The ID lookup only runs when the parent row's option is NoChildSynchronization;
                // any exception from it counts as MissingInSitecore and returns before LocalItem's
                // large data is removed.
                if (Parent != null && ((SitecoreSyncTreeNode)Parent).NodeSynchronizationOption == ChildItemSynchronizationOptions.NoChildSynchronization)
                {
                    try
                    {
                        sitecoreItemData = Support.CallServiceWrapper<byte[]>(client, _project, delegate(string key) { return client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.ID.ToString()); });
                        keepSyncItemData = true;
                    }
                    catch (Exception)
                    {
                        SyncStatus = SyncStatuses.MissingInSitecore;
                        return;
                    }
                }
                else
                {
                    SyncStatus = SyncStatuses.MissingInSitecore;
                }
            }

            if (sitecoreItemData != null)
            {
                // An empty response means the item exists but has no data, marked Broken.
                if (sitecoreItemData.Length == 0)
                    SyncStatus = SyncStatuses.Broken;
                else
                {
                    string sitecoreText = System.Text.Encoding.UTF8.GetString(sitecoreItemData);
                    SitecoreItem = SSC.Data.Factory.GetItem(sitecoreText);

                    // Ensure that paths match
                    // this overcomes a hole in the TDS service where a GUID lookup will return an item that differes in path from the requested path,
                    // when looking for a parent by Guid ProjectItemPath guessing logic for inheriting parent deployment & Exlusion, but item not actually on sitecore
                    if (SitecoreItem.Path.ToLower() != _sitecorePath.ToLower() && !keepSyncItemData)
                    {
                        SitecoreItem = null;
                        SyncStatus = SyncStatuses.MissingInSitecore;
                    }
                    else
                    {
                        // Identical file text is Same without a field comparison.
                        if (projectText == sitecoreText)
                            SyncStatus = SyncStatuses.Same;
                        else if(keepSyncItemData)
                        {
                            // Found by ID with different text: a matching parent property means
                            // the item was renamed in place; a different parent drops the match as
                            // MissingInSitecore.
                            if(SitecoreItem.Properties["parent"] == LocalItem.Properties["parent"])
                                SyncStatus = SyncStatuses.Renamed;
                            else
                            {
                                SitecoreItem = null;
                                SyncStatus = SyncStatuses.MissingInSitecore;
                            }
                        }
                        else
                            CompareSitecoreFields();
                        if (SitecoreItem != null)
                            SitecoreItem.RemoveLargeData();
                    }
                }
            }

            if (LocalItem != null)
                LocalItem.RemoveLargeData();
        }

        /// <summary>
        /// Decides between Same and a Different/newer status by comparing fields, template name and
        /// properties. Each side is put into a dictionary keyed by fully qualified field name, with
        /// "##TemplateName" and "#P#"-prefixed property keys added. Values are compared after Trim,
        /// and keys rejected by ComparableField are ignored.
        /// </summary>
        private void CompareSitecoreFields()
        {
            Dictionary<string, string> projectFields = new Dictionary<string, string>();
            // Dictionary.Add throws ArgumentException if the project item yields two fields with
            // the same qualified name.
            foreach (Field field in LocalItem.Fields)
                projectFields.Add(Support.CreateFullyQualifiedFieldName(field, true), field.Value);

            projectFields.Add("##TemplateName", LocalItem.TemplateName);
            foreach (KeyValuePair<string, string> kvp in LocalItem.Properties)
                projectFields.Add(string.Format("#P#{0}", kvp.Key), kvp.Value);

            Dictionary<string, string> sitecoreFeilds = new Dictionary<string, string>();
            string fqname;
            foreach (Field field in SitecoreItem.Fields)
            {
                fqname = Support.CreateFullyQualifiedFieldName(field, true);

                // Duplicate qualified names on the Sitecore side throw SitecoreSyncException
                // naming the field and item path.
                if (sitecoreFeilds.ContainsKey(fqname))
                    throw new SitecoreSyncException(string.Format(Resources.DuplicateFieldsDuringSync, fqname, SitecoreItem.Path));

                sitecoreFeilds.Add(fqname, field.Value);
            }

            sitecoreFeilds.Add("##TemplateName", SitecoreItem.TemplateName);
            foreach (KeyValuePair<string, string> kvp in SitecoreItem.Properties)
                sitecoreFeilds.Add(string.Format("#P#{0}", kvp.Key), kvp.Value);

            // Despite its name, this becomes true as soon as any difference is found.
            bool match = false;

            foreach (string key in projectFields.Keys)
            {
                if (ComparableField(key))
                {
                    if (sitecoreFeilds.ContainsKey(key))
                    {
                        // Whitespace at either end is ignored; for example "abc " and "abc"
                        // compare equal. Matched keys are removed so only Sitecore-only keys
                        // remain for the second pass.
                        if (sitecoreFeilds[key].Trim() != projectFields[key].Trim())
                            match = true;
                        sitecoreFeilds.Remove(key);
                    }
                    else
                        match = true;
                }
                if (match)
                    break;
            }

            // Any comparable key still left exists only in Sitecore, which also counts as a
            // difference.
            if (!match)
            {
                foreach (string key in sitecoreFeilds.Keys)
                    if (ComparableField(key))
                        match = true;
            }

            if (match)
            {
                // With a difference, the later Statistics.Updated value decides which side is
                // newer; equal timestamps give Different.
                if (LocalItem.Statistics.Updated < SitecoreItem.Statistics.Updated)
                    SyncStatus = SyncStatuses.SitecoreNewer;
                else if (LocalItem.Statistics.Updated > SitecoreItem.Statistics.Updated)
                    SyncStatus = SyncStatuses.ProjectNewer;
                else
                    SyncStatus = SyncStatuses.Different;
            }
            else
            {
                SyncStatus = SyncStatuses.Same;
                LocalItem.RemoveLargeData();
                SitecoreItem.RemoveLargeData();
            }

        }

        /// <summary>
        /// Field keys starting with these prefixes are left out of the comparison; the
        /// "##TemplateName" and "#P#" keys always pass. The "__Updated" prefix also covers
        /// "__Updated by".
        /// </summary>
        private static bool ComparableField(string fieldName)
        {
            return (
                !fieldName.StartsWith("__Created by") &&
                !fieldName.StartsWith("__Updated by") &&
                !fieldName.StartsWith("__Updated") &&   // this compares the seconds only field, we then compare the pub dates which includes milli-seconds
                !fieldName.StartsWith("__Owner") &&
                !fieldName.StartsWith("__Revision"));
        }

        /// <summary>
        /// Carries out SyncAction for this row, then resets it to NoAction and Same. NoAction, and
        /// AddToProject with no parent project node, return before that reset; a refused checkout
        /// throws. Validity is checked first and again after each checkout prompt, because the
        /// project tree may change while the prompt is open.
        /// </summary>
        internal void DoSyncAction()
        {
            IsNodeStillValid();

            TdsServiceSoapClient client = null;
            switch (SyncAction)
            {
                case SyncActions.NoAction:
                    return;

                case SyncActions.UpdateProject:
                case SyncActions.Merge:
                    // A rename or move pulled into the project must rename the project node and
                    // files of the whole subtree, so it needs the project file checked out.
                    if (SyncStatus == SyncStatuses.Renamed || SyncStatus == SyncStatuses.Moved || SyncStatus == SyncStatuses.MoveRename)
                    {
                        if (_project.QueryEditProjectFile(false))
                        {
                            IsNodeStillValid();

                            HashSet<SitecoreItemNode> deletedNodes = new HashSet<SitecoreItemNode>();
                            // Collects project nodes that no longer exist in Sitecore, so the
                            // subtree walks below skip them.
                            FindDeletedSitecoreNodes(this, deletedNodes);

                            // Checks out the files of every surviving node in the subtree,
                            // children before parents.
                            UpdateAllNodesUnderItem(SitecoreItemNode, Support.MakeSitecorePath(SitecoreItem.Path), deletedNodes);

                            // Removes any project node already at the new name's path so the
                            // rename does not collide with it.
                            DeleteExistingRenameTarget(SitecoreItem.Path);

                            // Without an alias the node's file label becomes the new name plus
                            // ".item" under the parent's project path; an aliased node only
                            // updates its aliased name.
                            if (string.IsNullOrEmpty(_sitecoreItemNode.Alias))
                            {
                                string projectPath = Support.BuildProjectPath(((SitecoreSyncTreeNode)Parent).SitecoreItemNode, SafeItem.Name);
                                SitecoreItemNode.SetEditLabel((SitecoreItem.Name + ".item"), projectPath);
                            }
                            else
                                _sitecoreItemNode.UpdatedAliasedName(SitecoreItem.Name);


                            _caption = SitecoreItem.Name;
                            SitecoreItemNode.RefreshSitecoreInfo();

                            // Any fault while refreshing descendants shows a warning asking for a
                            // resync at the new path; the rename itself is kept.
                            if (!RefreshAllNodesUnderItem(SitecoreItemNode, Support.MakeSitecorePath(SitecoreItem.Path), deletedNodes))
                                Support.ShowMessage(string.Format(Resources.SyncResyncAfterRename, SitecoreItem.Path), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            // Clears pending move/rename updates in this subtree, this row
                            // included, since the rename already covers them.
                            SetChildMovesToNoAction(this);

                            SitecoreItemNode.FlagCodeGenerationChange(Actions.Update);

                            _project.SetProjectFileDirty(true);
                        }
                        else
                            throw new System.Exception(Resources.ExceptionCheckingOutProject);
                    }
                    else
                        SitecoreItemNode.RefreshSitecoreInfo();
                    break;

                case SyncActions.AddToProject:
                    if (_project.QueryEditProjectFile(false))
                    {
                        IsNodeStillValid();

                        // The project path comes from the parent row's project node and the item
                        // name; the parent row is cast without a check.
                        string projectPath = Support.BuildProjectPath(((SitecoreSyncTreeNode)Parent).SitecoreItemNode, SafeItem.Name);

                        string fullPath = Path.Combine(_project.ProjectFolder, projectPath);

                        string folder = Path.GetDirectoryName(fullPath);

                        // The folder is created before the null-parent check below, so it can
                        // remain even when the add is refused.
                        if (!Directory.Exists(folder))
                            Directory.CreateDirectory(folder);

                        SitecoreItemNode parent = ((SitecoreSyncTreeNode)Parent).SitecoreItemNode;

                        if (parent == null)
                        {
                            Support.ShowMessage(string.Format(Resources.SyncCantAddSitecoreItem, _sitecorePath), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // Clears read-only or other attributes so an existing file can be
                        // overwritten.
                        if (File.Exists(fullPath))
                            File.SetAttributes(fullPath, FileAttributes.Normal);

                        client = Support.GetTdsServiceSoapClient(_project);

                        // Writes the raw bytes returned by GetItem for this Sitecore path straight
                        // to disk.
                        File.WriteAllBytes(fullPath, Support.CallServiceWrapper<byte[]>(client, _project, delegate(string key) { return client.GetItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath); }));

                        // Reuses a project node that already points to the file; otherwise creates
                        // one under the parent.
                        SitecoreItemNode newNode = _project.FindChild(fullPath) as SitecoreItemNode;

                        if (newNode == null)
                            newNode = _project.CreateSitecoreItemNode(projectPath, _iconPath, parent);

                        //Setting Child Synchronization - Default is to synchronize all children of any parent you add
                        if (parent.ChildItemSynchronization == ChildItemSynchronizationOptions.KeepAllChildrenSynchronized)
                            newNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;


                        _sitecoreItemNode = newNode;

                        newNode.ItemDeployment = parent.ItemDeployment;
                        newNode.ExcludeItemFrom = parent.ExcludeItemFrom;

                        _project.SetProjectFileDirty(true);
                    }
                    else
                        throw new System.Exception(Resources.ExceptionCheckingOutProject);
                    break;
                case SyncActions.UpdateSitecore:
                case SyncActions.AddToSitecore:
                    client = Support.GetTdsServiceSoapClient(_project);

                    List<SitecoreItemNode> newPushedNodes = new List<SitecoreItemNode>();

                    // Sitecore holds an item at this path with a different ID: the user may move
                    // its Sitecore-only children under the local ID, then the Sitecore item is
                    // sent to the recycle bin so the project copy can be loaded in its place.
                    if (SitecoreItem != null && SitecoreItem.ID != LocalItem.ID)
                    {
                        if ((Support.ShowMessage(string.Format(Resources.WarningIDConflict, HttpUtility.UrlDecode(SitecoreItemNode.SitecorePath)), MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == DialogResult.Yes)
                            MergeSitecoreChildren(client, newPushedNodes, SitecoreItemNode, LocalItem.ID);

                        Support.CallServiceWrapper(client, _project, delegate(string key) { client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.SitecoreRecycle); });
                    }

                    // The project file is reread from disk, not taken from LocalItem, so the exact
                    // serialized text is uploaded, loaded at LocalItem.Path.
                    string localText = File.ReadAllText(Path.Combine(_project.ProjectFolder, HttpUtility.UrlDecode(SitecoreItemNode.ItemNode.Item.Include)));

                    Support.CallServiceWrapper(client, _project, delegate(string key) { client.LoadItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, LocalItem.Path, System.Text.Encoding.UTF8.GetBytes(localText)); });

                    // Runs after the parent load so the children's rewritten parent IDs point to
                    // an item that already exists in Sitecore.
                    PushReparentedChildren(client, newPushedNodes);

                    break;

                case SyncActions.RemoveFromProject:
                    if (_project.QueryEditProjectFile(false))
                    {
                        IsNodeStillValid();

                        // With child nodes the user must confirm removal of the whole subtree;
                        // declining still falls through to the reset at the end.
                        if (SitecoreItemNode.FirstChild != null)
                        {
                            if ((Support.ShowMessage(string.Format(Resources.WarningRemoveChildren, HttpUtility.UrlDecode(SitecoreItemNode.ItemNode.Item.Include)), MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == DialogResult.Yes)
                                RemoveNodeWithChildren();
                        }
                        else
                        {
                            SitecoreItemNode.Remove(true);
                            Remove();
                        }
                        _project.SetProjectFileDirty(true);
                    }
                    else
                        throw new System.Exception(Resources.ExceptionCheckingOutProject);
                    break;
                case SyncActions.RemoveFromSitecore:
                    client = Support.GetTdsServiceSoapClient(_project);
                    // Broken items are deleted outright with DeleteActions.Delete; other removals
                    // go to the Sitecore recycle bin.
                    if (SyncStatus == SyncStatuses.Broken)
                    {
                        Support.CallServiceWrapper(client, _project, delegate(string key) { client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.Delete); });
                        Remove();
                    }
                    else if (Nodes.Count != 0)
                    {
                        if ((Support.ShowMessage(string.Format(Resources.WarningRemoveChildren, HttpUtility.UrlDecode(SitecoreItem.Path)), MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == DialogResult.Yes)
                            RemoveSitecoreItemWithChildren(client);

                    }
                    else
                    {
                        Support.CallServiceWrapper(client, _project, delegate(string key) { client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.SitecoreRecycle); });
                        Remove();
                    }
                    break;
            }

            // Reached after every case that breaks out of the switch, including declined
            // confirmations.
            SyncAction = SyncActions.NoAction;
            SyncStatus = SyncStatuses.Same;

        }

        /// <summary>
        /// Depth-first reset of Renamed, Moved and MoveRename rows whose action is UpdateProject;
        /// other rows keep their state.
        /// </summary>
        private void SetChildMovesToNoAction(SitecoreSyncTreeNode currentNode)
        {
            if (currentNode.SyncStatus == SyncStatuses.Moved || currentNode.SyncStatus == SyncStatuses.MoveRename || currentNode.SyncStatus == SyncStatuses.Renamed)
            {
                if (currentNode.SyncAction == SyncActions.UpdateProject)
                {
                    currentNode.SyncAction = SyncActions.NoAction;
                    currentNode.SyncStatus = SyncStatuses.Same;
                }
            }

            foreach (SitecoreSyncTreeNode child in currentNode.Nodes)
                SetChildMovesToNoAction(child);
        }

        /// <summary>
        /// Before a Sitecore item is replaced by a project item with a different ID, pulls its
        /// Sitecore children into the project under parentNode and records each project node in
        /// newNodes in parent-before-child order. When parentGuid is set, each pulled child's file
        /// gets that ID as its parent. It works on this row's child rows and recurses on matching
        /// ones.
        /// </summary>
        private void MergeSitecoreChildren(TdsServiceSoapClient client, List<SitecoreItemNode> newNodes, SitecoreItemNode parentNode, Guid? parentGuid)
        {
            string rootPath = Support.MakeSitecorePath(parentNode.SitecorePath);

            // Called on the client directly, without CallServiceWrapper.
            ChildItem[] items = client.GetChildren(_project.SitecoreDatabase, _project.SitecoreAccessGuid, rootPath);

            foreach (ChildItem child in items)
            {
                // Sitecore children are matched to child rows by caption only; a Sitecore child
                // with no matching row is skipped.
                foreach (SitecoreSyncTreeNode ssNode in Nodes)
                {
                    if (ssNode.Caption == child.Name)
                    {
                        string projectPath = Support.MakeProjectItemPath(string.Format("{0}/{1}.item", rootPath, child.Name));

                        SitecoreItemNode itemNode = ssNode.SitecoreItemNode;

                        // A child due to be added to or updated in the project is handled here
                        // instead, so its row is reset to NoAction and Same.
                        if (ssNode.SyncAction == SyncActions.AddToProject || ssNode.SyncAction == SyncActions.UpdateProject)
                        {
                            ssNode.SyncAction = SyncActions.NoAction;
                            ssNode.SyncStatus = SyncStatuses.Same;
                            if (itemNode == null)
                            {
                                // A fault while creating the node logs it, shows a warning with
                                // the would-be project path and moves on to the next row.
                                try
                                {
                                    string newProjectPath = Support.BuildProjectPath(parentNode, child.Name);
                                    itemNode = _project.CreateSitecoreItemNode(newProjectPath, child.Icon, parentNode);
                                    newNodes.Add(itemNode);

                                    if (parentGuid != null)
                                        ReparentNode(itemNode, (Guid)parentGuid);
                                }
                                catch (FaultException fex)
                                {
                                    Support.ClearConnectorVersionCache();
                                    Support.WriteExceptionToOutputWindow(fex);
                                    System.ServiceModel.Channels.MessageFault messageFault = fex.CreateMessageFault();

                                    Support.ShowMessage(string.Format(Resources.ExceptionGettingSitecoreItems,
                                        string.IsNullOrEmpty(messageFault.Actor) ? fex.Message : messageFault.Actor, projectPath), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                    continue;
                                }

                                // Auto make it recursive
                                itemNode.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                                itemNode.ItemDeployment = parentNode.ItemDeployment;
                                itemNode.ExcludeItemFrom = parentNode.ExcludeItemFrom;
                            }
                            else
                            {
                                newNodes.Add(itemNode);
                                if (parentGuid != null)
                                    ReparentNode(itemNode, (Guid)parentGuid);
                            }
                        }
                        else if (ssNode.SyncAction == SyncActions.UpdateSitecore)
                        {
                            // Node will stay the same, so add it and recurse
                            newNodes.Add(itemNode);
                            // A child being pushed to Sitecore that has a Sitecore copy recurses
                            // with its own local ID, so grandchildren follow it, and is then
                            // reset; one with no Sitecore copy is switched to AddToSitecore.
                            if (ssNode.SitecoreItem != null)
                            {
                                ssNode.MergeSitecoreChildren(client, newNodes, itemNode, ssNode.LocalItem.ID);
                                ssNode.SyncAction = SyncActions.NoAction;
                                ssNode.SyncStatus = SyncStatuses.Same;
                                continue;
                            }
                            else
                            {
                                ssNode.SitecoreItem = null;
                                ssNode.SyncAction = SyncActions.AddToSitecore;
                            }

                        }
                        else if (ssNode.SyncStatus == SyncStatuses.Same)
                        {
                            newNodes.Add(itemNode);
                            if (ssNode.SitecoreItem != null)
                            {
                                ssNode.MergeSitecoreChildren(client, newNodes, itemNode, ssNode.LocalItem.ID);
                                continue;
                            }
                        }

                        // Other rows with a project node recurse without reparenting.
                        if (itemNode != null)
                            ssNode.MergeSitecoreChildren(client, newNodes, itemNode, null);
                    }
                }
            }
        }

        /// <summary>
        /// Checks out the child's file, clears its attributes and rewrites its "parent:" line to
        /// parentGuid. Checkout failure throws.
        /// </summary>
        private void ReparentNode(SitecoreItemNode childNode, Guid parentGuid)
        {
            string fullPath = Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(childNode.ItemNode.Item.Include));
            if (childNode.QueryEditFiles())
                File.SetAttributes(fullPath, FileAttributes.Normal);
            else
                throw new System.Exception(Resources.ExceptionCheckingOutItem);

            string contents = File.ReadAllText(fullPath);

            // Multiline mode lets ^ and $ match at each line, but $ matches before "\n", so the
            // pattern needs the explicit "\r" and only CRLF lines are changed. The new value uses
            // the braced "B" format in upper case.
            contents = System.Text.RegularExpressions.Regex.Replace(contents, @"^parent: {[0123456789abcdefABCDEF\-]+}\r$", "parent: " + parentGuid.ToString("B").ToUpper() + "\r", RegexOptions.Multiline);

            File.WriteAllText(fullPath, contents);
        }

        /// <summary>
        /// Uploads each collected node's file to Sitecore at the path derived from its project
        /// include path; the list is built parent before child, so parents load first.
        /// </summary>
        private void PushReparentedChildren(TdsServiceSoapClient client, List<SitecoreItemNode> newNodes)
        {
            foreach (SitecoreItemNode node in newNodes)
            {
                string fullPath = Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(node.ItemNode.Item.Include));

                string fileContents = File.ReadAllText(fullPath);

                Support.CallServiceWrapper(client, _project, delegate(string key) { client.LoadItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, Support.MakeSitecorePath(node.ItemNode.Item.Include), System.Text.Encoding.UTF8.GetBytes(fileContents)); });
            }
        }

        /// <summary>
        /// Throws SitecoreSyncAbortedException when the bound project node was disposed since this
        /// row was built; rows with no node pass.
        /// </summary>
        private void IsNodeStillValid()
        {
            if (SitecoreItemNode != null && SitecoreItemNode.IsDisposed)
                throw new SitecoreSyncAbortedException(Resources.TDSProjectStateChanged);
        }

        /// <summary>
        /// Removes any existing project node at the file path that the new Sitecore path maps to.
        /// </summary>
        private void DeleteExistingRenameTarget(string path)
        {
            // test if the file exists already in the project
            SitecoreItemNode existingItemNode = _project.FindChild(Path.Combine(_project.ProjectFolder, Support.MakeProjectItemPath(path))) as SitecoreItemNode;
            if (existingItemNode != null)
            {
                existingItemNode.Remove(true);
            }
        }

        /// <summary>
        /// Depth-first; adds the project node of every row marked MissingInSitecore. Except under
        /// renamed or moved rows, it also adds child project nodes whose caption matches no child
        /// row, so project children not shown in the sync tree count as deleted.
        /// </summary>
        private void FindDeletedSitecoreNodes(SitecoreSyncTreeNode current, HashSet<SitecoreItemNode> deletedNodes)
        {
            HashSet<string> validChildNodes = new HashSet<string>();
            // get union of all valid child nodes caption
            foreach (SitecoreSyncTreeNode node in current.Nodes)
            {
                if (node.SyncStatus == SyncStatuses.MissingInSitecore)
                    deletedNodes.Add(node.SitecoreItemNode);

                if (!validChildNodes.Contains(node.Caption))
                    validChildNodes.Add(node.Caption);

                FindDeletedSitecoreNodes(node, deletedNodes);
            }

            if (current.SitecoreItemNode != null && current.SyncStatus != SyncStatuses.Renamed
                    && current.SyncStatus != SyncStatuses.Moved && current.SyncStatus != SyncStatuses.MoveRename)
            {
                // add non overlapping children of the current node to the deleted node list
                SitecoreItemNode child = current.SitecoreItemNode.FirstChild as SitecoreItemNode;
                while (child != null)
                {
                    if (!validChildNodes.Contains(child.Caption) && !deletedNodes.Contains(child))
                        deletedNodes.Add(child);

                    child = child.NextSibling as SitecoreItemNode;
                }
            }
        }


        /// <summary>
        /// This function traveses down all the show all SitecoreSyncTreeNodes, excluding the deleted nodes when asked
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="deletedNodes"></param>
        private void UpdateAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
        {
            // Post-order walk: children are handled before QueryEditFiles is called on their
            // parent. Nodes in deletedNodes are skipped with their subtrees.
            SitecoreItemNode child = parent.FirstChild as SitecoreItemNode;
            while (child != null)
            {
                if (!deletedNodes.Contains(child))
                {
                    string childPath = parentPath + "/" + (child.CurrentSitecoreItemName ?? child.Caption);
                    UpdateAllNodesUnderItem(child, childPath, deletedNodes);
                }
                child = child.NextSibling as SitecoreItemNode;
            }
            parent.QueryEditFiles();
        }

        /// <summary>
        /// This function traveses down all the show all SitecoreSyncTreeNodes, excluding the deleted nodes when asked
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="deletedNodes"></param>
        private bool RefreshAllNodesUnderItem(SitecoreItemNode parent, string parentPath, HashSet<SitecoreItemNode> deletedNodes)
        {
            // Post-order refresh; the result stays false once any child fails.
            bool success = true;

            SitecoreItemNode child = parent.FirstChild as SitecoreItemNode;
            while (child != null)
            {
                // A deleted node's subtree is not walked, but the node itself is still refreshed.
                if (!deletedNodes.Contains(child))
                {
                    string childPath = parentPath + "/" + (child.CurrentSitecoreItemName ?? child.Caption);
                    success &= RefreshAllNodesUnderItem(child, childPath, deletedNodes);
                }
                try
                {
                    child.RefreshSitecoreInfo();
                }
                catch (FaultException)
                {
                    // A fault clears the cached connector version and marks failure, and the walk
                    // goes on with the next sibling.
                    Support.ClearConnectorVersionCache();
                    success = false;
                }

                child = child.NextSibling as SitecoreItemNode;
            }
            return success;
        }

        /// <summary>
        /// Deletes this item's Sitecore children before the item itself, sending each to the
        /// recycle bin, and removes each row from the tree.
        /// </summary>
        private void RemoveSitecoreItemWithChildren(TdsServiceSoapClient client)
        {
            IsNodeStillValid();

            // Just to be 110% sure all Sitecore children
            // have Deleted from a parent before Deleting the actual parent

            if (client == null)
                throw new SitecoreSyncException(Resources.InvalidServiceReference);

            // The child rows are copied first because each recursive call removes its row from
            // Nodes.
            TreeNode[] children = new TreeNode[Nodes.Count];
            Nodes.CopyTo(children, 0);

            foreach (SitecoreSyncTreeNode node in children)
            {
                if (node != null)
                    node.RemoveSitecoreItemWithChildren(client);
            }

            if (_project == null)
                throw new SitecoreSyncException(Resources.InvalidProjectReference);

            Support.CallServiceWrapper(client, _project, delegate(string key) { client.DeleteItem(key, _project.SitecoreDatabase, _project.SitecoreAccessGuid, _sitecorePath, DeleteActions.SitecoreRecycle); });
            Remove();
        }

        /// <summary>
        /// Removes this row's subtree bottom-up, dropping each project node that still has a parent
        /// and then the tree row.
        /// </summary>
        private void RemoveNodeWithChildren()
        {
            // Copied into a list because removals change Nodes during the loop.
            List<SitecoreSyncTreeNode> theNodes = new List<SitecoreSyncTreeNode>();

            foreach (SitecoreSyncTreeNode node in Nodes)
                theNodes.Add(node);

            foreach (SitecoreSyncTreeNode node in theNodes)
                node.RemoveNodeWithChildren();


            if (SitecoreItemNode.Parent != null)
                SitecoreItemNode.Remove(true);

            Remove();
        }

        /// <summary>
        /// Records the local copy of a rename; a row already Moved becomes MoveRename, anything
        /// else becomes Renamed.
        /// </summary>
        internal void SetRenameLocal(SSC.Data.Items.IItem localItem)
        {

            LocalItem = localItem;
            if (SyncStatus == SyncStatuses.Moved)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Renamed;
        }

        /// <summary>
        /// Records the local copy of a move; a row already Renamed becomes MoveRename, anything
        /// else becomes Moved.
        /// </summary>
        internal void SetMoveLocal(SSC.Data.Items.IItem localItem)
        {

            LocalItem = localItem;
            if (SyncStatus == SyncStatuses.Renamed)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Moved;
        }

        /// <summary>
        /// Same status rules as SetRenameLocal, but stores the Sitecore copy.
        /// </summary>
        internal void SetRenameSitecore(SSC.Data.Items.IItem sitecoreItem)
        {
            SitecoreItem = sitecoreItem;
            if (SyncStatus == SyncStatuses.Moved)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Renamed;
        }

        /// <summary>
        /// Same status rules as SetMoveLocal, but stores the Sitecore copy.
        /// </summary>
        internal void SetMoveSitecore(SSC.Data.Items.IItem sitecoreItem)
        {
            SitecoreItem = sitecoreItem;
            if (SyncStatus == SyncStatuses.Renamed)
                SyncStatus = SyncStatuses.MoveRename;
            else
                SyncStatus = SyncStatuses.Moved;
        }

        /// <summary>
        /// The setter moves the replacement-event subscription from the old node to the new one, so
        /// the row keeps following the node if the project swaps it.
        /// </summary>
        internal SitecoreItemNode SitecoreItemNode
        {
            get { return _sitecoreItemNode; }
            set
            {
                if (_sitecoreItemNode != null)
                    _sitecoreItemNode.RaiseSitecoreItemNodeReplaced -= new SitecoreItemNode.SitecoreItemNodeReplacedHandler(HandleSitecoreItemNodeReplaced);

                if (value != null)
                {
                    _sitecoreItemNode = value;
                    _sitecoreItemNode.RaiseSitecoreItemNodeReplaced += new SitecoreItemNode.SitecoreItemNodeReplacedHandler(HandleSitecoreItemNodeReplaced);
                }
            }
        }

        /// <summary>
        /// Rebinds the row to the replacing node through the setter, which also moves the
        /// subscription.
        /// </summary>
        void HandleSitecoreItemNodeReplaced(object sender, SitecoreItemNode.SitecoreItemNodeReplacedEventArgs e)
        {
            SitecoreItemNode = e.NewNode;
        }

        /// <summary>
        /// Detaches the replacement handler by passing null to the setter.
        /// </summary>
        public void ReleaseEvents()
        {
            SitecoreItemNode = null;
        }

        /// <summary>
        /// Hides TreeNode.Remove rather than overriding it, so the event release runs only when
        /// called through this type; a call through a TreeNode reference skips it.
        /// </summary>
        public void Remove()
        {
            ReleaseEvents();
            base.Remove();
        }

        /// <summary>
        /// Rereads and parses the project file into LocalItem; unlike CompareToSitecore, a missing
        /// file or folder throws.
        /// </summary>
        public void ReloadLocalItem()
        {
            string projectText = System.IO.File.ReadAllText(Path.Combine(_project.ProjectFolder, HttpUtility.UrlDecode(SitecoreItemNode.ItemNode.Item.Include)));
            LocalItem = SSC.Data.Factory.GetItem(projectText);
        }

    }
}
