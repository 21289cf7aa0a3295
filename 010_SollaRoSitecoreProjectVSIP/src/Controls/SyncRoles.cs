/*
 * Compares the role files held in the project with the roles returned by the connector service,
 * shows each role's status and chosen action in a list, and applies those actions on request.
 * LoadRoles builds a dictionary of ParsedRolePair keyed by role name, first from local files and
 * then by merging the service roles. LoadParsedRolesIntoListView stores each pair as its RoleList
 * item's Tag, keeping status and action in sub-items 1 and 2 as both text and Tag. Selecting rows
 * places an overlay combo box over the action cell and fills the membership list. The push/pull
 * buttons and the combo update the pair and its sub-item together, and DoUpdates_Click carries out
 * every non-NoAction row. SetProject must be called before LoadRoles or DoUpdates_Click have
 * anything to act on.
 */
using System;
using System.Collections.Generic;
using SyncActions = SollaRo.SitecoreProject.VSIP.Controls.SitecoreSyncTreeNode.SyncActions;
using SyncStatuses = SollaRo.SitecoreProject.VSIP.Controls.SitecoreSyncTreeNode.SyncStatuses;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Roles;
using System.ServiceModel;
using SollaRo.SitecoreProject.VSIP.Controls.Models;
using SollaRo.SitecoreProject.VSIP.Hierarchy;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.IO;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using System.Reflection;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
	public partial class SyncRoles : UserControl
	{
		public SyncRoles()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Projects whose ActiveConfigurationChanged event already has the handler attached, so
		/// repeated LoadRoles calls subscribe only once per project; nothing here detaches the
		/// handlers.
		/// </summary>
		private HashSet<SitecoreProjectNode> _monitoredProjects = new HashSet<SitecoreProjectNode>();
		/// <summary>
		/// The project that loading and updates act on; while it is null, LoadRoles and
		/// DoUpdates_Click return without doing anything.
		/// </summary>
		public SitecoreProjectNode _project;

		public ToolWindowPane OwnerWindow { get; set; }

		/// <summary>
		/// Rerunning both resize handlers recomputes column widths for the emptied lists, and the
		/// panel 1 handler also hides the action combo so it does not float over an empty list.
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
		/// Local role files are read first and marked MissingInSitecore. Each service role whose
		/// name contains a backslash is then matched by name: a match gets its status compared, and
		/// an unmatched one becomes MissingInProject. Access-denied and invalid-guid faults clear
		/// the connector cache and prompt for the guid. Other faults and exceptions go to the
		/// caller, such as Refresh_Click.
		/// </summary>
		internal void LoadRoles()
		{
			try
			{
				Dictionary<string, ParsedRolePair> parsedRoles = new Dictionary<string, ParsedRolePair>();
				// A missing or closed project makes the load a silent no-op, leaving the current
				// list untouched.
				if (_project == null || _project.IsClosed)
					return;

				if (String.IsNullOrEmpty(_project.SitecoreWebUrl))
				{
					Support.ShowWarningMessage(Resources.PleaseSetTheSitecoreUrl, MessageBoxButtons.OK);
					return;
				}

				if (!_monitoredProjects.Contains(_project))
				{
					_project.GlobalSolutionEvents.ActiveConfigurationChanged += GlobalPropetyHandler_ActiveConfigurationChanged;
					_monitoredProjects.Add(_project);
				}
				ClearControls();

				parsedRoles.Clear();

				foreach (var roleFile in GetRoleNodes(_project.SitecoreRolesFolder.GetChildNodes()))
				{
					// Only nodes with a null VirtualUrl are read from disk; a file that no longer
					// exists is reported and skipped, and the load goes on with the rest.
					if (roleFile.VirtualUrl == null)
					{
						var roleFilePath = roleFile.Url;
						if (!File.Exists(roleFilePath))
						{
							var msg = String.Format(Resources.SyncRoleRoleFileMissingFromProject, roleFilePath);
							Support.ShowErrorMessage(msg, MessageBoxButtons.OK);
							ExtensibilitySupport.WriteMessageToOutputWindow(msg);
							continue;
						}
						var role = Factory.GetRole(File.ReadAllText(roleFilePath));
						// When two files declare the same role name, the first one read is kept
						// and each later one is only reported.
						if (!parsedRoles.ContainsKey(role.RoleName))
						{
							parsedRoles.Add(role.RoleName, new ParsedRolePair { ProjectRoleNode = roleFile, SyncAction = SyncActions.NoAction, SyncStatus = SyncStatuses.MissingInSitecore, LocalRole = role, RoleName = role.RoleName });
						}
						else
						{
							var msg = String.Format(Resources.SyncRoleDuplicateRoleName, role.RoleName);
							Support.ShowErrorMessage(msg, MessageBoxButtons.OK);
							ExtensibilitySupport.WriteMessageToOutputWindow(msg);
						}
					}
				}

				var client = Support.GetTdsServiceSoapClient(_project, true);
				// Role names come back in one call, but each role body is fetched with its own
				// service call, so the cost grows with the number of roles on the server.
				var roles = Support.CallServiceWrapper<string[]>(client, _project, (key) => client.GetKnownRoles(key, _project.SitecoreAccessGuid).ToArray());
				for (int i = 0; i < roles.Length; i++)
				{
					var sitecoreRoleName = roles[i];
					var roleText = Support.CallServiceWrapper<byte[]>(client, _project, (key) => client.GetRole(key, _project.SitecoreAccessGuid, sitecoreRoleName));

					var role = Factory.GetRole(Encoding.UTF8.GetString(roleText));

					// Names without a backslash are skipped entirely, so they never appear in the
					// list even as MissingInProject.
					if (role.RoleName.Contains('\\'))
					{
						// sitecore has users and context roles too, but we don't care about those
						if (parsedRoles.ContainsKey(role.RoleName))
						{
							var pair = parsedRoles[role.RoleName];
							pair.SitecoreRole = role;

							if (pair.LocalRole != null)
							{
								// Identical raw text is the quick path to Same. Otherwise
								// AreRolesSame compares name and member set, so members {A,B}
								// locally and {B,A} remotely still count as Same even though the
								// text differs.
								if (role.RawText == pair.LocalRole.RawText)
									pair.SyncStatus = SyncStatuses.Same;
								else if (!AreRolesSame(pair.LocalRole, pair.SitecoreRole))
									pair.SyncStatus = SyncStatuses.Different;
								else
									pair.SyncStatus = SyncStatuses.Same;
							}
						}
						else
						{
							parsedRoles.Add(role.RoleName, new ParsedRolePair { SyncAction = SyncActions.NoAction, SyncStatus = SyncStatuses.MissingInProject, LocalRole = null, RoleName = role.RoleName, SitecoreRole = role });
						}
					}
				}

				LoadParsedRolesIntoListView(parsedRoles);
				Splitter_Panel1_Resize(null, null);
			}
			catch (System.ServiceModel.FaultException fe)
			{
				// Both recognised fault messages get the same treatment: the cached connector
				// version is dropped so the next call checks it again.
				if (fe.Message.Contains("AccessDeniedException"))
				{
					Support.ClearConnectorVersionCache();
					Support.ShowInvalidSitecoreAccessGuid(_project);
				}
				else if (fe.Message.Contains("Invalid Access Guid"))
				{
					Support.ClearConnectorVersionCache();
					Support.ShowInvalidSitecoreAccessGuid(_project);
				}
				else
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Yields role nodes that sit directly in the given nodes, plus the children of any roles
		/// folder among them. It goes down only one folder level, so roles inside a folder's
		/// subfolder are not returned.
		/// </summary>
		private IEnumerable<SitecoreRoleNode> GetRoleNodes(IEnumerable<HierarchyNode> nodesFolder)
		{
			foreach (var node in nodesFolder)
			{
				if (node is SitecoreRoleNode)
				{
					yield return (SitecoreRoleNode)node;
				}
				if (node is SitecoreRolesFolderNode)
				{
					foreach (SitecoreRoleNode childNode in node.GetChildNodes())
					{
						yield return childNode;
					}
				}
			}
		}

		/// <summary>
		/// Equal counts are checked first, then every member of role2 is looked up in a set built
		/// from role1. For example, {A,B} against {B,A} gives true, while {A,B} against {A,C} fails
		/// on C.
		/// </summary>
		private bool AreRolesSame(Role role1, Role role2)
		{
			if (role1.RoleName != role2.RoleName)
				return false;

			if (role1.Members.Count != role2.Members.Count)
				return false;

			var tempList = new HashSet<string>(role1.Members);
			foreach (var member in role2.Members)
				if (!tempList.Contains(member))
					return false;

			return true;
		}

		/// <summary>
		/// Rows are added in role-name order. Status and action text stay blank for Same rows, but
		/// both Tags are always set because later code casts SubItems[1].Tag and SubItems[2].Tag
		/// directly.
		/// </summary>
		private void LoadParsedRolesIntoListView(Dictionary<string, ParsedRolePair> parsedRoles)
		{
			foreach (var role in parsedRoles.Values.OrderBy(v => v.RoleName))
			{
				var item = new ListViewItem(role.RoleName);
				item.Tag = role;
				var subItem = new ListViewItem.ListViewSubItem();
				if (role.SyncStatus != SyncStatuses.Same)
					subItem.Text = SitecoreSyncTreeNode.GetSyncStatusText(role.SyncStatus);
				subItem.Tag = role.SyncStatus;
				item.SubItems.Add(subItem);

				subItem = new ListViewItem.ListViewSubItem();
				if (role.SyncStatus != SyncStatuses.Same)
					subItem.Text = SitecoreSyncTreeNode.GetSyncActionText(role.SyncAction);
				subItem.Tag = role.SyncAction;
				item.SubItems.Add(subItem);
				RoleList.Items.Add(item);
			}
		}

		private void GlobalPropetyHandler_ActiveConfigurationChanged(object sender, ActiveConfigurationChangedEventArgs e)
		{
			ClearControls();
		}

		/// <summary>
		/// Column widths are set only by the resize handlers, so user resizing is cancelled to keep
		/// them in step.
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
		/// RoleList is kept at least 400 pixels wide, with the panel scrolling below that, and
		/// column 0 takes the width left after columns 1 and 2. For example, a 400 client width
		/// gives 400 - (120 + 140 + 4) = 136. The combo is hidden because its position was computed
		/// from the old layout.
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
				RoleList.Columns[0].Width = RoleList.ClientSize.Width - (RoleList.Columns[1].Width + RoleList.Columns[2].Width + 4);
			RoleList.Height = Splitter.Panel1.Height;
			SyncActionSelector.Visible = false;
		}

		/// <summary>
		/// Both membership columns get half the client width, so the project and service lists are
		/// always the same width.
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
		/// Index of the first visible row when it was last drawn; a change means the list scrolled,
		/// and the combo, placed at fixed coordinates, is hidden.
		/// </summary>
		private int _topItemInList = -1;
		private void RoleList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
		}

		/// <summary>
		/// The status column uses the status colour unless the row is selected. Columns 0 and 2 get
		/// a highlight or window background, and any other column index is left undrawn.
		/// </summary>
		private void RoleList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			if (_topItemInList != RoleList.TopItem.Index)
			{
				_topItemInList = RoleList.TopItem.Index;
				SyncActionSelector.Visible = false;
			}

			var lv = (ListView)sender;

			if (e.ColumnIndex == 1) // status column
			{
				// The status comes from the Tag, not the text, because Same rows carry blank text.
				var status = (SyncStatuses)e.SubItem.Tag;
				if (e.Item.Selected)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
					e.Graphics.DrawString(e.SubItem.Text, lv.Font, SystemBrushes.HighlightText, e.Bounds);
				}
				else
				{
					using (var brush = new SolidBrush(SitecoreSyncTreeNode.GetSyncStatusColor(status)))
					{
						e.Graphics.DrawString(e.SubItem.Text, lv.Font, brush, e.Bounds);
					}
				}

			}
			else if (e.ColumnIndex == 0 || e.ColumnIndex == 2)
			{
				if (e.Item.Selected)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
					e.Graphics.DrawString(e.SubItem.Text, lv.Font, SystemBrushes.HighlightText, e.Bounds);
				}
				else
				{
					e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
					e.Graphics.DrawString(e.SubItem.Text, lv.Font, SystemBrushes.WindowText, e.Bounds);
				}
			}
		}

		private void RoleList_MouseUp(object sender, MouseEventArgs e)
		{
			// Shift- and Ctrl-clicks rerun the selection handling on mouse up, so the focused row,
			// combo and button state match the new multi-selection.
			if (e.Button == MouseButtons.Left && (Control.ModifierKeys == Keys.Shift || Control.ModifierKeys == Keys.Control))
				SelectRoleInList();
		}

		/// <summary>
		/// For a focused, selected, non-Same row, the combo is moved over its action cell and
		/// filled with the valid actions except Merge, with the current action preselected. Then
		/// the membership list is loaded. The push/pull buttons are enabled when at least one
		/// selected row is not Same.
		/// </summary>
		private void SelectRoleInList()
		{
			if (RoleList.FocusedItem != null && RoleList.FocusedItem.Selected)
			{
				var status = (SyncStatuses)RoleList.FocusedItem.SubItems[1].Tag;
				var action = (SyncActions)RoleList.FocusedItem.SubItems[2].Tag;
				if (status != SyncStatuses.Same)
				{
					SyncActionSelector.Top = RoleList.FocusedItem.Position.Y - 2; // remove 4 for boarders and focus rectangle, then add 2 to get the divider
					// Columns 0 and 1 together give the action column's left edge; the one-pixel
					// offsets line the combo up with the cell divider.
					SyncActionSelector.Left = RoleList.Columns[0].Width + RoleList.Columns[1].Width - 1;
					SyncActionSelector.Width = RoleList.Columns[2].Width + 1;
					// The flag stops SyncActionSelector_SelectedIndexChanged from applying an
					// action while the items and selection are being filled in.
					_loadingSyncActionSelector = true;
					SyncActionSelector.Items.Clear();
					foreach (var entry in SyncWithSitecore.GetValidSyncActions(status))
						if (entry != SyncActions.Merge)
						{
							var index = SyncActionSelector.Items.Add(SitecoreSyncTreeNode.GetSyncActionText(entry));
							if (entry == action)
								SyncActionSelector.SelectedIndex = index;
						}
					_loadingSyncActionSelector = false;
					SyncActionSelector.Visible = true;
				}
				else
				{
					SyncActionSelector.Visible = false;
				}
				LoadGroupMembershipList((ParsedRolePair)RoleList.FocusedItem.Tag);
			}
			else
			{
				SyncActionSelector.Visible = false;
			}

			// Do we enable the sync buttons or not
			foreach (ListViewItem item in RoleList.SelectedItems)
			{
				var parsedRole = (ParsedRolePair)item.Tag;
				if (parsedRole.SyncStatus != SyncStatuses.Same)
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
		/// Builds one row per member in the sorted union of both member sets. Column 0 shows the
		/// member when the project has it, and column 1 shows it when the service has it. For
		/// example, project {a,b} and service {b,c} give the rows a|(blank), b|b and (blank)|c.
		/// </summary>
		private void LoadGroupMembershipList(ParsedRolePair parsedRolePair)
		{
			GroupMembership.Items.Clear();

			var localMembers = new HashSet<string>();
			var sitecoreMembers = new HashSet<string>();
			if (parsedRolePair.LocalRole != null)
				parsedRolePair.LocalRole.Members.ForEach((m) =>
				{
					localMembers.Add(m);
				});
			if (parsedRolePair.SitecoreRole != null)
				parsedRolePair.SitecoreRole.Members.ForEach((m) =>
				{
					sitecoreMembers.Add(m);
				});

			foreach (var member in localMembers.Union(sitecoreMembers).Distinct().OrderBy(m => m))
			{
				var item = new ListViewItem();

				if (localMembers.Contains(member))
					item.Text = member;

				if (sitecoreMembers.Contains(member))
					item.SubItems.Add(new ListViewItem.ListViewSubItem(item, member));

				GroupMembership.Items.Add(item);
			}
			Splitter_Panel2_Resize(null, null);
		}
		private void RoleList_SelectedIndexChanged(object sender, EventArgs e)
		{
			SelectRoleInList();
		}

		/// <summary>
		/// The button images are read from resources embedded in this assembly when the control
		/// loads.
		/// </summary>
		private void SyncRoles_Load(object sender, EventArgs e)
		{
			var bm = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PullFromWeb.png"));
			SelectedFromWeb.Image = bm;

			bm = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.PushToWeb.png"));
			SelectedToWeb.Image = bm;
		}

		/// <summary>
		/// Maps each selected row toward the service's version: Different becomes UpdateProject,
		/// MissingInSitecore becomes RemoveFromProject and MissingInProject becomes AddToProject.
		/// Same rows are skipped, and the model and sub-item are updated together.
		/// </summary>
		private void SelectedFromWeb_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in RoleList.SelectedItems)
			{
				var parsedRole = (ParsedRolePair)item.Tag;
				if (parsedRole.SyncStatus == SyncStatuses.Different)
					parsedRole.SyncAction = SyncActions.UpdateProject;
				else if (parsedRole.SyncStatus == SyncStatuses.MissingInSitecore)
					parsedRole.SyncAction = SyncActions.RemoveFromProject;
				else if (parsedRole.SyncStatus == SyncStatuses.MissingInProject)
					parsedRole.SyncAction = SyncActions.AddToProject;
				else if (parsedRole.SyncStatus == SyncStatuses.Same)
					continue;

				item.SubItems[2].Tag = parsedRole.SyncAction;
				item.SubItems[2].Text = SitecoreSyncTreeNode.GetSyncActionText(parsedRole.SyncAction);
			}

			SyncActionSelector.Visible = false;
		}

		/// <summary>
		/// Mirrors SelectedFromWeb_Click in the other direction: Different becomes UpdateSitecore,
		/// MissingInSitecore becomes AddToSitecore and MissingInProject becomes RemoveFromSitecore.
		/// </summary>
		private void SelectedToWeb_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem item in RoleList.SelectedItems)
			{
				var parsedRole = (ParsedRolePair)item.Tag;
				if (parsedRole.SyncStatus == SyncStatuses.Different)
					parsedRole.SyncAction = SyncActions.UpdateSitecore;
				else if (parsedRole.SyncStatus == SyncStatuses.MissingInSitecore)
					parsedRole.SyncAction = SyncActions.AddToSitecore;
				else if (parsedRole.SyncStatus == SyncStatuses.MissingInProject)
					parsedRole.SyncAction = SyncActions.RemoveFromSitecore;
				else if (parsedRole.SyncStatus == SyncStatuses.Same)
					continue;

				item.SubItems[2].Tag = parsedRole.SyncAction;
				item.SubItems[2].Text = SitecoreSyncTreeNode.GetSyncActionText(parsedRole.SyncAction);
			}

			SyncActionSelector.Visible = false;
		}

		/// <summary>
		/// True only while SelectRoleInList is refilling the combo, so programmatic selection
		/// changes do not count as user choices.
		/// </summary>
		private bool _loadingSyncActionSelector;
		/// <summary>
		/// The chosen index is turned back into an action through the focused row's valid-action
		/// list. That action is applied to every selected row whose own status allows it; other
		/// selected rows keep their current action.
		/// </summary>
		private void SyncActionSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_loadingSyncActionSelector)
			{
				var newAction = SyncWithSitecore.GetValidSyncActions((SyncStatuses)RoleList.FocusedItem.SubItems[1].Tag)[SyncActionSelector.SelectedIndex];
				foreach (ListViewItem item in RoleList.SelectedItems)
				{
					var parsedRole = (ParsedRolePair)item.Tag;
					if (SyncWithSitecore.GetValidSyncActions(parsedRole.SyncStatus).Contains(newAction))
					{
						parsedRole.SyncAction = newAction;
						item.SubItems[2].Tag = newAction;
						item.SubItems[2].Text = SitecoreSyncTreeNode.GetSyncActionText(newAction);
					}
				}
			}
		}

		/// <summary>
		/// Any exception from LoadRoles, including rethrown service faults, is shown to the user
		/// and written to the output window here.
		/// </summary>
		private void Refresh_Click(object sender, EventArgs e)
		{
			try
			{
				LoadRoles();
			}
			catch (Exception ex)
			{
				Support.ShowErrorMessage(ex.Message, MessageBoxButtons.OK);
				ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
			}
		}

		/// <summary>
		/// One service client serves all rows. Each row with an action is run and then reset to
		/// Same/NoAction. roleName tracks the current row so a failure message can name it. An
		/// exception ends the loop: rows already processed stay reset, and because removals are
		/// applied only after the loop, no rows are removed.
		/// </summary>
		private void DoUpdates_Click(object sender, EventArgs e)
		{
			if (_project == null || String.IsNullOrEmpty(_project.SitecoreWebUrl))
				return;

			var roleName = "";
			try
			{
				var itemsToRemove = new List<ListViewItem>();
				var client = Support.GetTdsServiceSoapClient(_project, true);

				foreach (ListViewItem item in RoleList.Items)
				{
					var parsedRole = (ParsedRolePair)item.Tag;
					roleName = parsedRole.RoleName;
					switch (parsedRole.SyncAction)
					{
						case SyncActions.AddToProject:
							DoAddRoleToProject(client, parsedRole);
							break;
						case SyncActions.AddToSitecore:
							DoAddUpdateRoleInSitecore(client, parsedRole);
							break;
						case SyncActions.RemoveFromProject:
							DoRemoveFromProject(client, parsedRole);
							itemsToRemove.Add(item);
							break;
						case SyncActions.RemoveFromSitecore:
							DoRemoveRoleFromSitecore(client, parsedRole);
							itemsToRemove.Add(item);
							break;
						case SyncActions.UpdateProject:
							DoUpdateRoleInProject(client, parsedRole);
							break;
						case SyncActions.UpdateSitecore:
							DoAddUpdateRoleInSitecore(client, parsedRole);
							break;
						case SyncActions.NoAction:
							// Rows with NoAction skip the reset below, so their status and text
							// stay as loaded.
							continue;
					}
					parsedRole.SyncAction = SyncActions.NoAction;
					parsedRole.SyncStatus = SyncStatuses.Same;
					item.SubItems[1].Text = "";
					item.SubItems[1].Tag = SyncStatuses.Same;
					item.SubItems[2].Text = "";
					item.SubItems[2].Tag = SyncActions.NoAction;
				}
				// Removed rows are collected and taken out after the loop because changing
				// RoleList.Items while enumerating it would break the foreach.
				foreach (var item in itemsToRemove)
					RoleList.Items.Remove(item);
			}
			catch (Exception ex)
			{
				Support.ShowMessage(String.Format(Resources.SyncHistoryUpdateFailed, roleName), MessageBoxButtons.OK, MessageBoxIcon.Error);
				ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
			}
		}

		/// <summary>
		/// The project file's text is sent as UTF-8 bytes under the role name; a row without a
		/// project node sends nothing.
		/// </summary>
		private void DoAddUpdateRoleInSitecore(TdsServiceSoapClient client, ParsedRolePair parsedRole)
		{
			if (parsedRole.ProjectRoleNode != null)
				Support.CallServiceWrapper(client, _project, (key) => client.LoadRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName, Encoding.UTF8.GetBytes(File.ReadAllText(parsedRole.ProjectRoleNode.Url))));
		}

		private void DoUpdateRoleInProject(TdsServiceSoapClient client, ParsedRolePair parsedRole)
		{
			// The file is overwritten with the service's bytes only when QueryEditFiles returns
			// true; otherwise nothing is written.
			if (parsedRole.ProjectRoleNode.QueryEditFiles())
			{
				File.WriteAllBytes(parsedRole.ProjectRoleNode.Url,
					Support.CallServiceWrapper<byte[]>(client, _project, (key) => client.GetRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName))
				);
			}
		}

		private void DoRemoveRoleFromSitecore(TdsServiceSoapClient client, ParsedRolePair parsedRole)
		{
			Support.CallServiceWrapper(client, _project, (key) => client.DeleteRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName));
		}

		private void DoRemoveFromProject(TdsServiceSoapClient client, ParsedRolePair parsedRole)
		{
			parsedRole.ProjectRoleNode.Remove(true); // we can't query edit the tree but we are going to delete the file so that's ok
		}

		/// <summary>
		/// Runs only when the project file may be edited. It finds the child roles folder whose
		/// caption matches the role's domain, ignoring case, or creates one under "Sitecore Roles".
		/// It then writes the service's bytes to roleName + ".role" in that folder and registers
		/// the file with the project.
		/// </summary>
		private void DoAddRoleToProject(TdsServiceSoapClient client, ParsedRolePair parsedRole)
		{
			if (_project.QueryEditProjectFile(false))
			{
				SitecoreRolesFolderNode folderNode = null;
				var roleDomain = Support.GetSitecoreRoleDomainName(parsedRole.RoleName);
				foreach (SitecoreRolesFolderNode node in _project.SitecoreRolesFolder.GetChildNodes().OfType<SitecoreRolesFolderNode>())
				{
					if (node.Caption.Equals(roleDomain, StringComparison.InvariantCultureIgnoreCase))
					{
						folderNode = node;
						break;
					}
				}
				if (folderNode == null)
				{
					var relativeFolderPath = Path.Combine("Sitecore Roles", roleDomain);
					folderNode = new SitecoreRolesFolderNode(_project, relativeFolderPath);
					_project.SitecoreRolesFolder.AddChild(folderNode);
				}

				var roleName = Support.GetSitecoreRoleName(parsedRole.RoleName);
				var roleFolderPath = folderNode.Url;
				var roleFileFullPath = Path.Combine(roleFolderPath, roleName + ".role");
				if (!Directory.Exists(roleFolderPath)) Directory.CreateDirectory(roleFolderPath);

				// Resetting attributes to Normal lets an existing read-only file be overwritten by
				// WriteAllBytes.
				if (File.Exists(roleFileFullPath))
					File.SetAttributes(roleFileFullPath, FileAttributes.Normal);

				File.WriteAllBytes(roleFileFullPath,
					Support.CallServiceWrapper<byte[]>(client, _project, (key) => client.GetRole(key, _project.SitecoreAccessGuid, parsedRole.RoleName))
				);

				_project.AddRoleToProject(folderNode, roleFileFullPath);
			}
		}

		private void RoleList_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == 1) // control-A
			{
				foreach (ListViewItem item in RoleList.Items)
				{
					item.Selected = true;
				}
				// Marking the key handled stops the list from processing the Ctrl+A character any
				// further.
				e.Handled = true;
			}
		}
	}
}
