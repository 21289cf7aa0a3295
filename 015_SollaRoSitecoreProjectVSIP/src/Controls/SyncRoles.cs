/*
 * Compares the role definitions stored as files in a Sitecore project with the roles a Sitecore
 * server reports through a SOAP service, and lets the user choose and apply a sync action for each
 * role. LoadRoles builds one ParsedRolePair per role name, first from the project's role files and
 * then from the service, and LoadParsedRolesIntoListView stores each pair in the Tag of a RoleList
 * row. The status and action cells carry enum Tags that the selection, combo-box and push/pull
 * handlers read back and rewrite. DoUpdates_Click walks every row, hands its action to one of the
 * Do… helpers, then resets the row to Same with no action. SetProject must be called first,
 * because both LoadRoles and DoUpdates_Click return at once while _project is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Hedgehog.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.Hierarchy;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using System.Reflection;
using System.ServiceModel;
using SollaRo.SitecoreProject.VSIP.Controls.Models;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// Each RoleList row's Tag is its ParsedRolePair. SubItems[1].Tag holds its SyncStatuses value
    /// and SubItems[2].Tag its SyncActions value, and the handlers cast all three back without
    /// checks.
    /// </summary>
    public class SyncRoles : UserControl
    {
        #region Properties
        /// <summary>
        /// The project whose roles are compared. It is set only through SetProject, and every
        /// service call and file path comes from it.
        /// </summary>
        public SitecoreProjectNode _project;
        public ToolWindowPane OwnerWindow { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Projects whose ActiveConfigurationChanged event already has this control's handler.
        /// LoadRoles checks the set so that refreshing the same project many times subscribes only
        /// once.
        /// </summary>
        private HashSet<SitecoreProjectNode> _monitoredProjects = new HashSet<SitecoreProjectNode>();
        /// <summary>
        /// Index of the first visible row as last seen by RoleList_DrawSubItem. It starts at -1 so
        /// the first draw always counts as a change. Any scroll changes it and hides the combo box,
        /// which is placed at fixed row coordinates.
        /// </summary>
        private int _topItemInList = -1;
        /// <summary>
        /// True while SelectRoleInList refills the combo box. Setting SelectedIndex there would
        /// otherwise run SyncActionSelector_SelectedIndexChanged and overwrite the actions of every
        /// selected row.
        /// </summary>
        private bool _loadingSyncActionSelector;

        private IContainer components;
        private SplitContainer Splitter;
        private DoubleBufferedListView RoleList;
        private ColumnHeader RoleName;
        private ColumnHeader Status;
        private ColumnHeader Action;
        private ListView GroupMembership;
        private ColumnHeader ProjectMember;
        private ColumnHeader SitecoreMember;
        private Button Refresh;
        private Button DoUpdates;
        private ComboBox SyncActionSelector;
        private Button SelectedToWeb;
        private Button SelectedFromWeb;
        private ToolTip ToolTips;
        #endregion

        #region Constructors
        public SyncRoles()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The resize handlers ignore sender and e, so they are called directly with nulls to reset
        /// column widths. Panel1's handler also hides the combo box, so no selector is left over an
        /// emptied list.
        /// </summary>
        internal void ClearControls()
        {
            RoleList.Items.Clear();
            GroupMembership.Items.Clear();

            Splitter_Panel1_Resize(null, null);
            Splitter_Panel2_Resize(null, null);
        }

        internal void SetProject(SitecoreProjectNode project)
        {
            _project = project;
        }

        /// <summary>
        /// Every project role starts as MissingInSitecore with NoAction. The Sitecore pass then
        /// turns matched names into Same or Different and adds Sitecore-only names as
        /// MissingInProject. The dictionary key is the role name as parsed from the content, not
        /// the file name.
        /// </summary>
        internal void LoadRoles()
        {
            try
            {
                var parsedRoles = new Dictionary<string, ParsedRolePair>();

                if (_project == null || _project.IsClosed) return;

                if (string.IsNullOrEmpty(_project.SitecoreWebUrl))
                {
                    Support.ShowWarningMessage(Resources.PleaseSetTheSitecoreUrl);
                    return;
                }

                // Subscribes at most once per project, since the set remembers every project
                // already hooked.
                if (!_monitoredProjects.Contains(_project))
                {
                    _project.GlobalSolutionEvents.ActiveConfigurationChanged += GlobalPropetyHandler_ActiveConfigurationChanged;
                    _monitoredProjects.Add(_project);
                }
                // Empties the lists before refilling, so rows from an earlier load or another
                // project never mix with the new ones.
                ClearControls();
                parsedRoles.Clear();

                // Load from project
                foreach (var roleNode in GetRoleNodes(_project.SitecoreRolesFolder.GetChildNodes()))
                {
                    // Only nodes whose VirtualUrl is null are read from disk; every other node is
                    // skipped entirely.
                    if (roleNode.VirtualUrl == null)
                    {
                        var rolePath = roleNode.Url;
                        // A missing file is reported in a message box and in the output window,
                        // then skipped without stopping the load. Whatever role it held is then
                        // absent from the dictionary.
                        if (!File.Exists(rolePath))
                        {
                            var message = string.Format(Resources.SyncRoleRoleFileMissingFromProject, rolePath);
                            Support.ShowErrorMessage(message);
                            ExtensibilitySupport.WriteMessageToOutputWindow(message);
                            continue;
                        }

                        var role = SitecoreCommon.Data.Factory.GetRole(File.ReadAllText(rolePath));
                        // When two files parse to the same role name, the first one kept wins.
                        // Each later one is reported and ignored.
                        if (!parsedRoles.ContainsKey(role.RoleName))
                        {
                            parsedRoles.Add(role.RoleName, new ParsedRolePair
                            {
                                ProjectRoleNode = roleNode,
                                SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction,
                                SyncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore,
                                LocalRole = role,
                                RoleName = role.RoleName
                            });
                        }
                        else
                        {
                            var errorMessage = string.Format(Resources.SyncRoleDuplicateRoleName, role.RoleName);
                            Support.ShowErrorMessage(errorMessage);
                            ExtensibilitySupport.WriteMessageToOutputWindow(errorMessage);
                        }
                    }
                }

                // Load from sitecore
                var tdsServiceClient = Support.GetTdsServiceSoapClient(_project);
                // GetKnownRoles returns only names. Each role is then fetched with its own GetRole
                // call, so a server with N roles costs N + 1 service calls.
                var roles = Support.CallServiceWrapper(tdsServiceClient, _project,
                    key => tdsServiceClient.GetKnownRoles(key, _project.SitecoreAccessGuid).ToArray());
                foreach (var sitecoreRoleName in roles)
                {
                    var sitecoreRole = Support.CallServiceWrapper(tdsServiceClient, _project,
                        key => tdsServiceClient.GetRole(key, _project.SitecoreAccessGuid, sitecoreRoleName));

                    // Decodes the returned bytes as UTF-8 and parses them with the same factory
                    // used for project files, so RawText of both sides can be compared.
                    var role = SitecoreCommon.Data.Factory.GetRole(System.Text.Encoding.UTF8.GetString(sitecoreRole));
                    // Names without a backslash are dropped. For example "extranet\Editors" is
                    // kept while "Everyone" never reaches the list.
                    if (!role.RoleName.Contains('\\')) continue;

                    if (parsedRoles.ContainsKey(role.RoleName))
                    {
                        var parsedRole = parsedRoles[role.RoleName];
                        parsedRole.SitecoreRole = role;

                        // Skips entries that the Sitecore pass itself created, whose LocalRole is
                        // null.
                        if (parsedRole.LocalRole != null)
                        {
                            // Identical raw text is Same at once. Otherwise AreRolesSame decides,
                            // so two texts that differ but hold the same name and member set still
                            // count as Same.
                            if (role.RawText == parsedRole.LocalRole.RawText)
                            {
                                parsedRole.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
                            }
                            else if (!AreRolesSame(parsedRole.LocalRole, parsedRole.SitecoreRole))
                            {
                                parsedRole.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Different;
                            }
                            else
                            {
                                parsedRole.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
                            }
                        }
                    }
                    else
                    {
                        parsedRoles.Add(role.RoleName, new ParsedRolePair
                        {
                            SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction,
                            SyncStatus = SitecoreSyncTreeNode.SyncStatuses.MissingInProject,
                            LocalRole = null,
                            RoleName = role.RoleName,
                            SitecoreRole = role
                        });
                    }
                }

                // Rows are added sorted by name. The Panel1 resize is rerun so column 0 is sized
                // against the list's client width now that rows exist.
                LoadParsedRolesIntoListView(parsedRoles);
                Splitter_Panel1_Resize(null, null);
            }
            catch (FaultException ex)
            {
                // Both the access-denied and the invalid-guid messages take the same path: the
                // connector version cache is cleared and the access-guid prompt is shown. Any
                // other fault is shown and logged.
                if (ex.Message.Contains("AccessDeniedException"))
                {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_project);
                }
                else if (ex.Message.Contains("Invalid Access Guid"))
                {
                    Support.ClearConnectorVersionCache();
                    Support.ShowInvalidSitecoreAccessGuid(_project);
                }
                else
                {
                    Support.ShowErrorMessage(ex.Message);
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }

            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Walks only one level of folders. Top-level role nodes are returned, and so is each
        /// direct child of a top-level roles folder, cast straight to SitecoreRoleNode, so those
        /// folders are expected to hold only role nodes.
        /// </summary>
        private IEnumerable<SitecoreRoleNode> GetRoleNodes(IEnumerable<HierarchyNode> nodesFolder)
        {
            foreach (var node in nodesFolder)
            {
                if (node is SitecoreRoleNode)
                {
                    yield return node as SitecoreRoleNode;
                }
                if (node is SitecoreRolesFolderNode)
                {
                    foreach (var folderNode in node.GetChildNodes())
                    {
                        yield return (SitecoreRoleNode)folderNode;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the name, then the raw member counts, then checks that each member of role2
        /// occurs in role1's set. Order does not matter: [a, b] against [b, a] is true. Because
        /// counts include repeats, [a, a, b] against [a, b, b] is also true: both have 3 entries
        /// and every member is in {a, b}.
        /// </summary>
        private bool AreRolesSame(SitecoreCommon.Data.Roles.Role role1, SitecoreCommon.Data.Roles.Role role2)
        {
            if (role1.RoleName != role2.RoleName) return false;
            if (role1.Members.Count != role2.Members.Count) return false;
            var members = new HashSet<string>(role1.Members);
            foreach (var m in role2.Members)
            {
                if (!members.Contains(m)) return false;
            }
            return true;
        }

        /// <summary>
        /// Status and action cells are left blank for Same rows, so only rows that differ show
        /// text. The Tags are always set, because the handlers and DoUpdates_Click cast them back.
        /// </summary>
        private void LoadParsedRolesIntoListView(Dictionary<string, ParsedRolePair> parsedRoles)
        {
            foreach (var roleItem in parsedRoles.Values.OrderBy(v => v.RoleName))
            {
                var item = new ListViewItem(roleItem.RoleName);
                item.Tag = roleItem;

                var subItem = new ListViewItem.ListViewSubItem();
                if (roleItem.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    subItem.Text = SitecoreSyncTreeNode.GetSyncStatusText(roleItem.SyncStatus);
                }
                subItem.Tag = roleItem.SyncStatus;
                item.SubItems.Add(subItem);

                subItem = new ListViewItem.ListViewSubItem();
                if (roleItem.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    subItem.Text = SitecoreSyncTreeNode.GetSyncActionText(roleItem.SyncAction);
                }
                subItem.Tag = roleItem.SyncAction;
                item.SubItems.Add(subItem);

                RoleList.Items.Add(item);
            }
        }

        /// <summary>
        /// Only clears both lists; nothing reloads until LoadRoles runs again.
        /// </summary>
        private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
        {
            ClearControls();
        }
        #endregion

        /// <summary>
        /// Column widths cannot be dragged, because Splitter_Panel1_Resize computes them.
        /// </summary>
        private void RoleList_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
        }

        private void GroupMembership_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// RoleList never gets narrower than 400 pixels; a narrower panel scrolls instead. Column 0
        /// takes what is left after columns 1 and 2 and 4 pixels. With a client width of 400 and
        /// columns of 120 and 140, column 0 becomes 400 - (260 + 4) = 136. The combo box is hidden
        /// because its computed position no longer matches the columns.
        /// </summary>
        private void Splitter_Panel1_Resize(object sender, EventArgs e)
        {
            if (Splitter.Panel1.Width < 400)
            {
                Splitter.Panel1.AutoScroll = true;
                RoleList.Width = 400;
            }
            else
            {
                Splitter.Panel1.AutoScroll = false;
                RoleList.Width = Splitter.Panel1.Width;
            }

            if (RoleList.Columns.Count > 0)
            {
                RoleList.Columns[0].Width = RoleList.ClientSize.Width - (RoleList.Columns[1].Width + RoleList.Columns[2].Width + 4);
            }

            RoleList.Height = Splitter.Panel1.Height;
            SyncActionSelector.Visible = false;
        }

        /// <summary>
        /// Splits the width evenly by integer division, so a client width of 401 gives two columns
        /// of 200.
        /// </summary>
        private void Splitter_Panel2_Resize(object sender, EventArgs e)
        {
            GroupMembership.Width = Splitter.Panel2.Width;
            GroupMembership.Height = Splitter.Panel2.Height;

            if (GroupMembership.Columns.Count > 0)
            {
                GroupMembership.Columns[0].Width = GroupMembership.ClientSize.Width / 2;
                GroupMembership.Columns[1].Width = GroupMembership.ClientSize.Width / 2;
            }
        }

        /// <summary>
        /// RoleList is owner-drawn, so headers must be asked for explicitly or they are not
        /// painted.
        /// </summary>
        private void RoleList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Runs once per cell. A change in the top visible row means the list scrolled, which hides
        /// the combo box. Status cells draw their text in a colour chosen by status, without
        /// filling the background. Name and action cells paint the window or highlight background
        /// themselves.
        /// </summary>
        private void RoleList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (_topItemInList != RoleList.TopItem.Index)
            {
                _topItemInList = RoleList.TopItem.Index;
                SyncActionSelector.Visible = false;
            }

            var list = (ListView)sender;

            if (e.ColumnIndex == 1)
            {
                var status = (SitecoreSyncTreeNode.SyncStatuses)e.SubItem.Tag;
                if (e.Item.Selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                    e.Graphics.DrawString(e.SubItem.Text, list.Font, SystemBrushes.HighlightText, e.Bounds);
                }
                else
                {
                    using (Brush brush = new SolidBrush(SitecoreSyncTreeNode.GetSyncStatusColor(status)))
                    {
                        e.Graphics.DrawString(e.SubItem.Text, list.Font, brush, e.Bounds);
                    }
                }
            }
            else if (e.ColumnIndex == 0 || e.ColumnIndex == 2)
            {
                if (e.Item.Selected)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                    e.Graphics.DrawString(e.SubItem.Text, list.Font, SystemBrushes.HighlightText, e.Bounds);
                }
                else
                {
                    e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                    e.Graphics.DrawString(e.SubItem.Text, list.Font, SystemBrushes.WindowText, e.Bounds);
                }
            }
        }

        /// <summary>
        /// A left click with Shift alone or Ctrl alone runs the selection logic again. The test
        /// uses equality, so Shift and Ctrl pressed together do not qualify.
        /// </summary>
        private void RoleList_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            if (Control.ModifierKeys == Keys.Shift || Control.ModifierKeys == Keys.Control)
            {
                SelectRoleInList();
            }
        }

        /// <summary>
        /// Places the combo box over the focused row's Action cell when that row is not Same, and
        /// fills it with that status's valid actions, preselecting the current one. It then loads
        /// the focused row's member comparison. Finally both push and pull buttons are enabled as
        /// soon as any selected row is not Same.
        /// </summary>
        private void SelectRoleInList()
        {
            if (RoleList.FocusedItem != null && RoleList.FocusedItem.Selected)
            {
                var status = (SitecoreSyncTreeNode.SyncStatuses)RoleList.FocusedItem.SubItems[1].Tag;
                var toAction = (SitecoreSyncTreeNode.SyncActions)RoleList.FocusedItem.SubItems[2].Tag;

                if (status != SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    // The 2-pixel lift and the 1-pixel overlaps make the box cover the cell's
                    // borders. With the designer widths of 158 and 120, Left is 277 and Width is
                    // 141.
                    SyncActionSelector.Top = RoleList.FocusedItem.Position.Y - 2;
                    SyncActionSelector.Left = RoleList.Columns[0].Width + RoleList.Columns[1].Width - 1;
                    SyncActionSelector.Width = RoleList.Columns[2].Width + 1;

                    _loadingSyncActionSelector = true;

                    SyncActionSelector.Items.Clear();
                    foreach (var action in SyncWithSitecore.GetValidSyncActions(status))
                    {
                        // Merge is never offered in the selector.
                        if (action == SitecoreSyncTreeNode.SyncActions.Merge) continue;

                        var index = SyncActionSelector.Items.Add(SitecoreSyncTreeNode.GetSyncActionText(action));
                        if (action == toAction)
                        {
                            SyncActionSelector.SelectedIndex = index;
                        }
                    }
                    _loadingSyncActionSelector = false;

                    SyncActionSelector.Visible = true;
                }
                else
                {
                    SyncActionSelector.Visible = false;
                }
                // Member details are shown even for Same rows; only the selector depends on
                // status.
                LoadGroupMembershipList((ParsedRolePair)RoleList.FocusedItem.Tag);
            }
            else
            {
                SyncActionSelector.Visible = false;
            }

            foreach (var item in RoleList.SelectedItems.Cast<ListViewItem>())
            {
                var parsedRolePair = (ParsedRolePair) item.Tag;
                if (parsedRolePair.SyncStatus != SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    SelectedFromWeb.Enabled = true;
                    SelectedToWeb.Enabled = true;
                    return;
                }
            }

            SelectedFromWeb.Enabled = false;
            SelectedToWeb.Enabled = false;
        }

        /// <summary>
        /// Builds one row per member name from the union of both sides, sorted. The project column
        /// is filled when the project copy has the name, and the Sitecore column when the server
        /// copy has it. With local {a, b} and Sitecore {b, c} the rows are a|blank, b|b and
        /// blank|c.
        /// </summary>
        private void LoadGroupMembershipList(ParsedRolePair parsedRolePair)
        {
            GroupMembership.Items.Clear();

            var localMembers = new HashSet<string>();
            var sitecoreMembers = new HashSet<string>();
            if (parsedRolePair.LocalRole != null)
            {
                parsedRolePair.LocalRole.Members.ForEach(m => localMembers.Add(m));
            }
            if (parsedRolePair.SitecoreRole != null)
            {
                parsedRolePair.SitecoreRole.Members.ForEach(m => sitecoreMembers.Add(m));
            }

            foreach (var m in localMembers.Union(sitecoreMembers).Distinct().OrderBy(m => m))
            {
                var item = new ListViewItem();
                if (localMembers.Contains(m))
                {
                    item.Text = m;
                }
                if (sitecoreMembers.Contains(m))
                {
                    // A ListViewItem already holds its own text as sub-item 0, so this added
                    // sub-item lands in the Sitecore column. A member found only in the project
                    // gets no second cell.
                    item.SubItems.Add(new ListViewItem.ListViewSubItem(item, m));
                }
                GroupMembership.Items.Add(item);
            }

            // Reapplies the half-and-half column widths after the rows change.
            Splitter_Panel2_Resize(null, null);
        }

        private void RoleList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectRoleInList();
        }

        /// <summary>
        /// Loads the push and pull button images from resources embedded in the executing assembly,
        /// by manifest name.
        /// </summary>
        private void SyncRoles_Load(object sender, EventArgs e)
        {
            var btn = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PullFromWeb.png"));
            SelectedFromWeb.Image = btn;
            btn = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PushToWeb.png"));
            SelectedToWeb.Image = btn;
        }

        /// <summary>
        /// Pulls from Sitecore: Different becomes UpdateProject, MissingInSitecore becomes
        /// RemoveFromProject and MissingInProject becomes AddToProject. Same rows are left alone.
        /// The combo box is hidden afterwards because its shown value may now be stale.
        /// </summary>
        private void SelectedFromWeb_Click(object sender, EventArgs e)
        {
            foreach (var item in RoleList.SelectedItems.Cast<ListViewItem>())
            {
                var parsedRolePair = (ParsedRolePair)item.Tag;
                if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
                {
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateProject;
                }
                else if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
                {
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromProject;
                }
                else if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
                {
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToProject;
                }
                else if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    continue;
                }
                item.SubItems[2].Tag = parsedRolePair.SyncAction;
                item.SubItems[2].Text = SitecoreSyncTreeNode.GetSyncActionText(parsedRolePair.SyncAction);
            }
            SyncActionSelector.Visible = false;
        }

        /// <summary>
        /// Pushes to Sitecore, the mirror of SelectedFromWeb_Click: Different becomes
        /// UpdateSitecore, MissingInSitecore becomes AddToSitecore and MissingInProject becomes
        /// RemoveFromSitecore.
        /// </summary>
        private void SelectedToWeb_Click(object sender, EventArgs e)
        {
            foreach (var item in RoleList.SelectedItems.Cast<ListViewItem>())
            {
                var parsedRolePair = (ParsedRolePair)item.Tag;
                if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Different)
                {
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.UpdateSitecore;
                }
                else if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInSitecore)
                {
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.AddToSitecore;
                }
                else if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.MissingInProject)
                {
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore;
                }
                else if (parsedRolePair.SyncStatus == SitecoreSyncTreeNode.SyncStatuses.Same)
                {
                    continue;
                }
                item.SubItems[2].Tag = parsedRolePair.SyncAction;
                item.SubItems[2].Text = SitecoreSyncTreeNode.GetSyncActionText(parsedRolePair.SyncAction);
            }
            SyncActionSelector.Visible = false;
        }

        /// <summary>
        /// Looks up the chosen action from the focused row's status, then applies it only to those
        /// selected rows whose own status lists it as valid. Other selected rows keep their action.
        /// </summary>
        private void SyncActionSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_loadingSyncActionSelector) return;

            var status = (SitecoreSyncTreeNode.SyncStatuses)RoleList.FocusedItem.SubItems[1].Tag;
            var validActions = SyncWithSitecore.GetValidSyncActions(status);
            var action = validActions[SyncActionSelector.SelectedIndex];

            foreach (var item in RoleList.SelectedItems.Cast<ListViewItem>())
            {
                var parsedRolePair = (ParsedRolePair)item.Tag;
                var itemStatus = parsedRolePair.SyncStatus;
                var itemValidActions = SyncWithSitecore.GetValidSyncActions(itemStatus);

                if (itemValidActions.Contains(action))
                {
                    parsedRolePair.SyncAction = action;
                    item.SubItems[2].Tag = action;
                    item.SubItems[2].Text = SitecoreSyncTreeNode.GetSyncActionText(action);
                }
            }
        }

        /// <summary>
        /// Catches everything LoadRoles lets through, which is every exception except
        /// FaultException.
        /// </summary>
        private void Refresh_Click(object sender, EventArgs e)
        {
            try
            {
                LoadRoles();
            }
            catch (Exception ex)
            {
                Support.ShowErrorMessage(ex.Message);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Processes rows in list order, and update tracks the role being handled so a failure
        /// message can name it. The first exception ends the loop. Rows already done stay reset,
        /// later rows keep their actions, and the deferred removals are not applied. Removals wait
        /// until after the loop so RoleList.Items is not changed while it is being enumerated.
        /// </summary>
        private void DoUpdates_Click(object sender, EventArgs e)
        {
            if (_project == null || String.IsNullOrEmpty(_project.SitecoreWebUrl)) return;

            var update = "";
            try
            {
                var removes = new List<ListViewItem>();

                var tdsServiceClient = Support.GetTdsServiceSoapClient(_project);

                foreach (var item in RoleList.Items.Cast<ListViewItem>())
                {
                    var parsedRolePair = (ParsedRolePair) item.Tag;
                    update = parsedRolePair.RoleName;
                    switch (parsedRolePair.SyncAction)
                    {
                        case SitecoreSyncTreeNode.SyncActions.AddToProject:
                            DoAddRoleToProject(tdsServiceClient, parsedRolePair);
                            break;

                        case SitecoreSyncTreeNode.SyncActions.AddToSitecore:
                            DoAddUpdateRoleInSitecore(tdsServiceClient, parsedRolePair);
                            break;

                        case SitecoreSyncTreeNode.SyncActions.RemoveFromProject:
                            DoRemoveFromProject(tdsServiceClient, parsedRolePair);
                            // The row is dropped only when no Sitecore copy exists. Otherwise it
                            // stays listed, reset below.
                            if (parsedRolePair.SitecoreRole == null) removes.Add(item);
                            break;

                        case SitecoreSyncTreeNode.SyncActions.RemoveFromSitecore:
                            DoRemoveRoleFromSitecore(tdsServiceClient, parsedRolePair);
                            removes.Add(item);
                            break;

                        case SitecoreSyncTreeNode.SyncActions.UpdateProject:
                            DoUpdateRoleInProject(tdsServiceClient, parsedRolePair);
                            break;

                        case SitecoreSyncTreeNode.SyncActions.UpdateSitecore:
                            DoAddUpdateRoleInSitecore(tdsServiceClient, parsedRolePair);
                            break;
                        
                        case SitecoreSyncTreeNode.SyncActions.NoAction:
                            // This continue applies to the foreach, so NoAction rows skip the
                            // reset below.
                            continue;
                    }
                    // Resets the pair and both cells to Same with no action and blank text,
                    // matching how LoadParsedRolesIntoListView shows Same rows.
                    parsedRolePair.SyncAction = SitecoreSyncTreeNode.SyncActions.NoAction;
                    parsedRolePair.SyncStatus = SitecoreSyncTreeNode.SyncStatuses.Same;
                    item.SubItems[1].Text = "";
                    item.SubItems[1].Tag = SitecoreSyncTreeNode.SyncStatuses.Same;
                    item.SubItems[2].Text = "";
                    item.SubItems[2].Tag = SitecoreSyncTreeNode.SyncActions.NoAction;
                }

                foreach (var item in removes)
                {
                    RoleList.Items.Remove(item);
                }
            }
            catch (Exception ex)
            {
                Support.ShowMessage(string.Format(Resources.SyncHistoryUpdateFailed, update), MessageBoxButtons.OK, MessageBoxIcon.Error);
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        /// <summary>
        /// Serves both AddToSitecore and UpdateSitecore. It reads the project file as text and
        /// sends it UTF-8 encoded through LoadRole. Sitecore-only entries have no project node, so
        /// for them nothing is sent.
        /// </summary>
        private void DoAddUpdateRoleInSitecore(SitecoreConnector.TdsServiceSoapClient client, ParsedRolePair parsedRole)
        {
            if (parsedRole.ProjectRoleNode != null)
            {
                Support.CallServiceWrapper(client,
                    _project,
                    key =>
                        client.LoadRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName, System.Text.Encoding.UTF8.GetBytes(File.ReadAllText(parsedRole.ProjectRoleNode.Url))));
            }
        }

        /// <summary>
        /// Writes the bytes GetRole returns straight over the project file. When QueryEditFiles
        /// returns false, nothing is fetched or written.
        /// </summary>
        private void DoUpdateRoleInProject(SitecoreConnector.TdsServiceSoapClient client, ParsedRolePair parsedRole)
        {
            if (parsedRole.ProjectRoleNode.QueryEditFiles())
            {
                var filePath = parsedRole.ProjectRoleNode.Url;
                File.WriteAllBytes(filePath,
                    Support.CallServiceWrapper(client, _project, key => client.GetRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName)));
            }
        }

        private void DoRemoveRoleFromSitecore(SitecoreConnector.TdsServiceSoapClient client, ParsedRolePair parsedRole)
        {
            Support.CallServiceWrapper(client, _project, key => client.DeleteRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName));
        }

        private void DoRemoveFromProject(SitecoreConnector.TdsServiceSoapClient client, ParsedRolePair parsedRole)
        {
            parsedRole.ProjectRoleNode.Remove(true);
        }

        /// <summary>
        /// Puts the role under a child folder whose caption matches, case-insensitively, the name
        /// Support.GetSitecoreRoleDomainName returns. The folder is created when no match exists.
        /// The role file is then written as Support.GetSitecoreRoleName plus ".role" and registered
        /// with the project. Nothing happens when QueryEditProjectFile returns false.
        /// </summary>
        private void DoAddRoleToProject(SitecoreConnector.TdsServiceSoapClient client, ParsedRolePair parsedRole)
        {
            if (_project.QueryEditProjectFile(false))
            {
                SitecoreRolesFolderNode folderNode = null;

                var projectFolderName = Support.GetSitecoreRoleDomainName(parsedRole.RoleName);
                foreach (var node in _project.SitecoreRolesFolder.GetChildNodes().OfType<SitecoreRolesFolderNode>())
                {
                    if (node.Caption.Equals(projectFolderName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        folderNode = node;
                        break;
                    }
                }

                if (folderNode == null)
                {
                    // The relative folder name is built as "Sitecore Roles" combined with the
                    // domain folder name.
                    var folderName = Path.Combine("Sitecore Roles", projectFolderName);
                    folderNode = new SitecoreRolesFolderNode(_project, folderName);
                    _project.SitecoreRolesFolder.AddChild(folderNode);
                }

                var fileName = Support.GetSitecoreRoleName(parsedRole.RoleName);
                var dir = folderNode.Url;
                var path = Path.Combine(dir, fileName + ".role");

                // The folder node can exist before its directory does, so the directory is created
                // first or WriteAllBytes would fail.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                // Resets an existing file's attributes, clearing read-only, so WriteAllBytes can
                // overwrite it.
                if (File.Exists(path)) File.SetAttributes(path, FileAttributes.Normal);
                File.WriteAllBytes(path,
                    Support.CallServiceWrapper(client, _project, key => client.GetRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName)));

                _project.AddRoleToProject(folderNode, path);
            }
        }

        /// <summary>
        /// Character code 1 selects every row and marks the key as handled.
        /// </summary>
        private void RoleList_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 1)
            {
                foreach (ListViewItem item in RoleList.Items)
                {
                    item.Selected = true;
                }
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. SyncActionSelector is added to Panel1 before RoleList, which puts it
        /// above the list in z-order so it can float over a row. RoleList is owner-drawn, and every
        /// resize of the two panels runs the resize handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.Splitter = new SplitContainer();
            this.SyncActionSelector = new ComboBox();
            this.RoleList = new DoubleBufferedListView();
            this.RoleName = new ColumnHeader();
            this.Status = new ColumnHeader();
            this.Action = new ColumnHeader();
            this.GroupMembership = new ListView();
            this.ProjectMember = new ColumnHeader();
            this.SitecoreMember = new ColumnHeader();
            this.Refresh = new Button();
            this.DoUpdates = new Button();
            this.SelectedToWeb = new Button();
            this.SelectedFromWeb = new Button();
            this.ToolTips = new ToolTip(this.components);
            ((ISupportInitialize)(this.Splitter)).BeginInit();
            this.Splitter.Panel1.SuspendLayout();
            this.Splitter.Panel2.SuspendLayout();
            this.Splitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // Splitter
            // 
            this.Splitter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Splitter.BorderStyle = BorderStyle.FixedSingle;
            this.Splitter.Location = new Point(3, 33);
            this.Splitter.Name = "Splitter";
            this.Splitter.Orientation = Orientation.Horizontal;
            this.Splitter.Panel1.Controls.Add(this.SyncActionSelector);
            this.Splitter.Panel1.Controls.Add(this.RoleList);
            this.Splitter.Panel1.Resize += new EventHandler(this.Splitter_Panel1_Resize);
            this.Splitter.Panel2.Controls.Add(this.GroupMembership);
            this.Splitter.Panel2.Resize += new EventHandler(this.Splitter_Panel2_Resize);
            this.Splitter.Size = new Size(409, 235);
            this.Splitter.SplitterDistance = 114;
            this.Splitter.TabIndex = 0;
            // 
            // SyncActionSelector
            // 
            this.SyncActionSelector.FormattingEnabled = true;
            this.SyncActionSelector.Location = new Point(136, 55);
            this.SyncActionSelector.Margin = new Padding(0);
            this.SyncActionSelector.Name = "SyncActionSelector";
            this.SyncActionSelector.Size = new Size(126, 21);
            this.SyncActionSelector.TabIndex = 3;
            this.SyncActionSelector.TabStop = false;
            this.SyncActionSelector.Visible = false;
            this.SyncActionSelector.SelectedIndexChanged += new EventHandler(this.SyncActionSelector_SelectedIndexChanged);
            // 
            // RoleList
            // 
            this.RoleList.BorderStyle = BorderStyle.None;
            this.RoleList.Columns.AddRange(new ColumnHeader[] { this.RoleName, this.Status, this.Action });
            this.RoleList.FullRowSelect = true;
            this.RoleList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.RoleList.HideSelection = false;
            this.RoleList.LabelWrap = false;
            this.RoleList.Location = new Point(0, 0);
            this.RoleList.Name = "RoleList";
            this.RoleList.OwnerDraw = true;
            this.RoleList.ShowGroups = false;
            this.RoleList.Size = new Size(400, 130);
            this.RoleList.TabIndex = 0;
            this.RoleList.UseCompatibleStateImageBehavior = false;
            this.RoleList.View = View.Details;
            this.RoleList.ColumnWidthChanging += new ColumnWidthChangingEventHandler(this.RoleList_ColumnWidthChanging);
            this.RoleList.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.RoleList_DrawColumnHeader);
            this.RoleList.DrawSubItem += new DrawListViewSubItemEventHandler(this.RoleList_DrawSubItem);
            this.RoleList.SelectedIndexChanged += new EventHandler(this.RoleList_SelectedIndexChanged);
            this.RoleList.KeyPress += new KeyPressEventHandler(this.RoleList_KeyPress);
            this.RoleList.MouseUp += new MouseEventHandler(this.RoleList_MouseUp);
            // 
            // RoleName
            // 
            this.RoleName.Text = "Role Name";
            this.RoleName.Width = 158;
            // 
            // Status
            // 
            this.Status.Text = "Status";
            this.Status.Width = 120;
            // 
            // Action
            // 
            this.Action.Text = "Action";
            this.Action.Width = 140;
            // 
            // GroupMembership
            // 
            this.GroupMembership.BorderStyle = BorderStyle.None;
            this.GroupMembership.Columns.AddRange(new ColumnHeader[] { this.ProjectMember, this.SitecoreMember });
            this.GroupMembership.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.GroupMembership.LabelWrap = false;
            this.GroupMembership.Location = new Point(0, 0);
            this.GroupMembership.MultiSelect = false;
            this.GroupMembership.Name = "GroupMembership";
            this.GroupMembership.Size = new Size(398, 130);
            this.GroupMembership.TabIndex = 0;
            this.GroupMembership.UseCompatibleStateImageBehavior = false;
            this.GroupMembership.View = View.Details;
            this.GroupMembership.ColumnWidthChanging += new ColumnWidthChangingEventHandler(this.GroupMembership_ColumnWidthChanging);
            // 
            // ProjectMember
            // 
            this.ProjectMember.Text = "Project Members List";
            this.ProjectMember.Width = 194;
            // 
            // SitecoreMember
            // 
            this.SitecoreMember.Text = "Sitecore Member List";
            this.SitecoreMember.Width = 204;
            // 
            // Refresh
            // 
            this.Refresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Refresh.Location = new Point(256, 274);
            this.Refresh.Name = "Refresh";
            this.Refresh.Size = new Size(75, 23);
            this.Refresh.TabIndex = 2;
            this.Refresh.Text = "Refresh";
            this.Refresh.UseVisualStyleBackColor = true;
            this.Refresh.Click += new EventHandler(this.Refresh_Click);
            // 
            // DoUpdates
            // 
            this.DoUpdates.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.DoUpdates.Location = new Point(337, 274);
            this.DoUpdates.Name = "DoUpdates";
            this.DoUpdates.Size = new Size(75, 23);
            this.DoUpdates.TabIndex = 3;
            this.DoUpdates.Text = "Do Updates";
            this.DoUpdates.UseVisualStyleBackColor = true;
            this.DoUpdates.Click += new EventHandler(this.DoUpdates_Click);
            // 
            // SelectedToWeb
            // 
            this.SelectedToWeb.Enabled = false;
            this.SelectedToWeb.Location = new Point(77, 3);
            this.SelectedToWeb.Name = "SelectedToWeb";
            this.SelectedToWeb.Size = new Size(68, 24);
            this.SelectedToWeb.TabIndex = 5;
            this.ToolTips.SetToolTip(this.SelectedToWeb, "Push selected items to Sitecore");
            this.SelectedToWeb.UseVisualStyleBackColor = true;
            this.SelectedToWeb.Click += new EventHandler(this.SelectedToWeb_Click);
            // 
            // SelectedFromWeb
            // 
            this.SelectedFromWeb.Enabled = false;
            this.SelectedFromWeb.Location = new Point(3, 3);
            this.SelectedFromWeb.Name = "SelectedFromWeb";
            this.SelectedFromWeb.Size = new Size(68, 24);
            this.SelectedFromWeb.TabIndex = 4;
            this.ToolTips.SetToolTip(this.SelectedFromWeb, "Get selected items from Sitecore");
            this.SelectedFromWeb.UseVisualStyleBackColor = true;
            this.SelectedFromWeb.Click += new EventHandler(this.SelectedFromWeb_Click);
            // 
            // SyncRoles
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.SelectedToWeb);
            this.Controls.Add(this.SelectedFromWeb);
            this.Controls.Add(this.DoUpdates);
            this.Controls.Add(this.Refresh);
            this.Controls.Add(this.Splitter);
            this.MinimumSize = new Size(400, 300);
            this.Name = "SyncRoles";
            this.Size = new Size(415, 300);
            this.Load += new EventHandler(this.SyncRoles_Load);
            this.Splitter.Panel1.ResumeLayout(false);
            this.Splitter.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.Splitter)).EndInit();
            this.Splitter.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
