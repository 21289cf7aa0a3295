/*
 * Edits a project's report settings: an enable flag, a report type chosen from discovered report
 * handlers, an output file name whose extension follows the chosen type, and a list of extra
 * fields to include. ReloadProperties is the entry point. It checks the connector settings on the
 * project node, fetches the field list through the service client, and fills the controls while
 * _suppressChanges mutes the change handlers. It then starts a background rebuild of the
 * searchable field list. That rebuild runs on a thread-pool thread and marshals each list change
 * to the UI thread. A lock-guarded busy flag and an abort flag let a newer search stop an older
 * one, and user edits are written straight back to the parent page's properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Thread = System.Threading.Thread;
using System.Windows.Forms;
using EnvDTE;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class ProjectReportControl : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Set by a waiting rebuild to make the running one stop after its current section; cleared
        /// once the new rebuild owns the busy flag.
        /// </summary>
        private bool _abortFindFieldUpdate;
        private ProjectReportPropertyPage _parent;
        /// <summary>
        /// While true, the change handlers leave the parent page's properties untouched, so filling
        /// controls from those properties does not write them back.
        /// </summary>
        private bool _suppressChanges;
        private TdsServiceSoapClient _client;
        /// <summary>
        /// Null until a fetch succeeds or the connector check empties it; a rebuild that finds it
        /// null returns at once, leaving the search list cleared.
        /// </summary>
        private SitecoreFieldList[] _allFields;
        /// <summary>
        /// True while a rebuild of FindFieldsForReport is running; read and set under
        /// _populateLock.
        /// </summary>
        private bool _populatingFieldFields;
        private readonly object _populateLock = new object();
        /// <summary>
        /// Extension of the currently selected report type, with its leading dot; null until a type
        /// has been matched or selected.
        /// </summary>
        private string _oldExtension;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox EnableProjectReport;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox ReportType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox ReportName;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel ReportFieldsPanel;
        private System.Windows.Forms.TextBox FieldToFind;
        private System.Windows.Forms.Button RemoveFieldFromReport;
        private System.Windows.Forms.Button AddFieldToReport;
        private System.Windows.Forms.PictureBox SearchIcon;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ListBox FieldsInReport;
        private System.Windows.Forms.ListView FindFieldsForReport;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolTip ToolTips;

        /// <summary>
        /// The property map is built after InitializeComponent because it needs the controls to
        /// exist; the search icon image is read from a resource embedded in this assembly.
        /// </summary>
        public ProjectReportControl(ProjectReportPropertyPage parent) : base(parent)
        {
            _parent = parent;
            InitializeComponent();
            BuildControlPropertyMap();

            SearchIcon.BackgroundImage = System.Drawing.Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Search.png"));
        }

        protected override string HelpKey
        {
            get { return "project-report"; }
        }

        /// <summary>
        /// Registers each control, through the base class, with the name of the project property it
        /// edits.
        /// </summary>
        private void BuildControlPropertyMap()
        {
            AddToControlPropertyMap(ReportType, "ProjectReportType");
            AddToControlPropertyMap(ReportName, "ProjectReportReportName");
            AddToControlPropertyMap(EnableProjectReport, "EnableProjectReport");
            AddToControlPropertyMap(ReportFieldsPanel, "ProjectReportSelectedFields");
        }

        /// <summary>
        /// Without a web URL, an access GUID and an installed connector, the control is disabled
        /// and the field cache emptied, so the rebuild started at the end clears the search list.
        /// Otherwise the report type must be loaded before the name, because ReportName_Leave needs
        /// a selected type to append an extension.
        /// </summary>
        internal void ReloadProperties()
        {
            if (string.IsNullOrEmpty(((SitecoreProjectNode) _parent.ProjectMgr).SitecoreWebUrl) ||
                string.IsNullOrEmpty(((SitecoreProjectNode) _parent.ProjectMgr).SitecoreAccessGuid) ||
                !((SitecoreProjectNode) _parent.ProjectMgr).InstallSitecoreConnector)
            {
                Support.ShowMessage(Resources.SelectConnectorConfig);

                Enabled = false;
                _suppressChanges = true;
                _allFields = new SitecoreFieldList[0];
                FindFieldsForReport.Items.Clear();
            }
            else
            {
                Enabled = true;
                _client = Support.GetTdsServiceSoapClient((SitecoreProjectNode) _parent.ProjectMgr, false);
                _suppressChanges = true;
                ReloadReportType();
                ReloadSitecoreFields();
                PopulateFieldsInReport();
                PopulateReportName();
            }

            // Runs in both branches while changes are still suppressed, so setting the check box
            // does not write back to the parent.
            EnableProjectReport.Checked = _parent.EnableProjectReport;
            UpdateControlEnableStatus();

            _suppressChanges = false;
            HighliteControlsInGlobalProperties(ToolTips);
            // Started after suppression ends and not awaited, so this method returns while the
            // list is still filling.
            StartPopulateFindFieldsForReport();
        }

        /// <summary>
        /// ReportName_Leave appends the type's extension when the stored name has no dot; because
        /// this runs under _suppressChanges, the suffixed text is not saved to the parent until the
        /// name is edited again.
        /// </summary>
        private void PopulateReportName()
        {
            ReportName.Text = _parent.ReportName;
            ReportName_Leave(null, null);
        }

        private void PopulateFieldsInReport()
        {
            FieldsInReport.Items.Clear();
            foreach (string selectedField in _parent.SelectedFields)
            {
                FieldsInReport.Items.Add(selectedField);
            }
        }

        /// <summary>
        /// On failure the error is shown and logged, and _allFields keeps whatever value it had
        /// before.
        /// </summary>
        private void ReloadSitecoreFields()
        {
            try
            {
                SitecoreProjectNode project = (SitecoreProjectNode) _parent.ProjectMgr;
                _allFields = Support.CallServiceWrapper(_client, project,
                    key => _client.GetFieldList(key, project.SitecoreAccessGuid, project.SitecoreDatabase));
            }
            catch (Exception ex)
            {
                Support.ShowErrorMessage(string.Format(Resources.ExceptionGettingReportFields, ex.Message));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }


        /// <summary>
        /// Claims the busy flag atomically; returns false if another rebuild already holds it.
        /// </summary>
        private bool TryBeginPopulate()
        {
            lock (_populateLock)
            {
                if (_populatingFieldFields)
                    return false;
                _populatingFieldFields = true;
                return true;
            }
        }

        /// <summary>
        /// Waits for any running rebuild, raising the abort flag every 10 ms until that rebuild
        /// releases the busy flag. Sections are sorted by name, and so are the fields within each
        /// section. Only fields whose name contains the FieldToFind text, ignoring case, are
        /// listed; an empty filter lists every field. A section becomes a group only when its first
        /// matching field is found, so sections with no match do not appear.
        /// </summary>
        private void PopulateFindFieldsForReport()
        {
            while (!TryBeginPopulate())
            {
                _abortFindFieldUpdate = true;
                Thread.Sleep(10);
            }

            _abortFindFieldUpdate = false;

            try
            {
                _populatingFieldFields = true;
                // BeginUpdate here is paired with the EndUpdate in finally, which also runs on the
                // early return below.
                Support.DispatchToUIThread(() =>
                {
                    FindFieldsForReport.BeginUpdate();
                    FindFieldsForReport.Items.Clear();
                    FindFieldsForReport.Groups.Clear();
                });
                bool groupPopulated = false;

                if (_allFields == null)
                    return;

                foreach (SitecoreFieldList fieldList in _allFields.OrderBy(fl =>fl.SectionName))
                {
                    // Each section is built in one UI-thread call; the abort flag is checked
                    // between sections, so a cancelled rebuild stops at a section boundary.
                    Support.DispatchToUIThread(() =>
                    {
                        ListViewGroup listViewGroup = new ListViewGroup(fieldList.SectionName);
                        groupPopulated = false;
                        foreach (FieldAndType item in fieldList.FieldsInSection.OrderBy(f => f.FieldName))
                        {
                            if (string.IsNullOrEmpty(FieldToFind.Text) ||
                                item.FieldName.IndexOf(FieldToFind.Text, StringComparison.InvariantCultureIgnoreCase) != -1)
                            {
                                if (!groupPopulated)
                                {
                                    FindFieldsForReport.Groups.Add(listViewGroup);
                                    groupPopulated = true;
                                }

                                // Tag keeps the FieldAndType so AddFieldToReport_Click can read
                                // the bare field name; the text shows name and type, e.g. "Title
                                // (Text)".
                                ListViewItem listViewItem = new ListViewItem(listViewGroup)
                                {
                                    IndentCount = 30,
                                    Tag = item,
                                    Text = string.Format("{0} ({1})", item.FieldName, item.TypeName)
                                };

                                FindFieldsForReport.Items.Add(listViewItem);
                            }
                        }
                    });

                    if (_abortFindFieldUpdate)
                        return;
                }
            }
            finally
            {
                // Cleared under the lock so a waiting TryBeginPopulate sees the release.
                lock (_populateLock)
                {
                    _populatingFieldFields = false;
                }
                Support.DispatchToUIThread(() => FindFieldsForReport.EndUpdate());
            }
        }

        /// <summary>
        /// Refills the combo box with one entry per distinct ReportType, keeping the first handler
        /// found for each; selecting the entry that matches the parent's saved type also sets
        /// _oldExtension.
        /// </summary>
        private void ReloadReportType()
        {
            ReportType.Items.Clear();
            ReportType.Text = "";
            ReportType.SelectedIndex = -1;
            ReportType.SelectedText = "";

            var handlers = ItemReportHandlerManager.FindReportHandlers()
                .Where(rh => rh is IItemReportHandler)
                .Select(rh => rh as IItemReportHandler)
                .Distinct(new ItemReportHandlerComparer());

            foreach (IItemReportHandler handler in handlers)
            {
                int newIdx = ReportType.Items.Add(new ItemReportHandlerWrapper {ReportHandler = handler});
                // If no handler matches, nothing is selected and _oldExtension keeps its earlier
                // value.
                if (handler.ReportType == _parent.ProjectReportType)
                {
                    ReportType.SelectedIndex = newIdx;
                    _oldExtension = "." + handler.DefaultExtension;
                }
            }
        }

        /// <summary>
        /// Records the new type and swaps the file extension. With _oldExtension ".csv" and a new
        /// DefaultExtension of "html", "Report.CSV" becomes "Report.html", since the suffix check
        /// ignores case. A name not ending in the old extension is left unchanged, and when no
        /// extension was known yet the new one is appended.
        /// </summary>
        private void ReportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                if (ReportType.SelectedItem != null)
                {
                    _parent.ProjectReportType = ((ItemReportHandlerWrapper) ReportType.SelectedItem).ReportHandler.ReportType;

                    var newExtension = "." + ((ItemReportHandlerWrapper)ReportType.SelectedItem).ReportHandler.DefaultExtension;
                    if (!string.IsNullOrEmpty(_oldExtension))
                    {
                        if (ReportName.Text.ToLower().EndsWith(_oldExtension.ToLower()))
                            ReportName.Text = ReportName.Text.Substring(0,
                                ReportName.Text.Length - _oldExtension.Length) + newExtension;
                    }
                    else if (_oldExtension == null)
                    {
                        ReportName.Text = ReportName.Text + newExtension;
                    }

                    _oldExtension = newExtension;
                }
            }
        }

        /// <summary>
        /// Turning the report on with an empty name fills in the project caption; this text change
        /// is not suppressed, so ReportName_TextChanged saves it too.
        /// </summary>
        private void EnableProjectReport_CheckedChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.EnableProjectReport = EnableProjectReport.Checked;
                UpdateControlEnableStatus();

                if (string.IsNullOrEmpty(ReportName.Text))
                {
                    ReportName.Text = _parent.ProjectMgr.Caption;
                }
            }
        }

        /// <summary>
        /// Disabling the panel also disables its list and search controls through
        /// ReportFieldsPanel_EnabledChanged.
        /// </summary>
        private void UpdateControlEnableStatus()
        {
            bool enabled = EnableProjectReport.Checked;
            ReportType.Enabled = enabled;
            ReportName.Enabled = enabled;
            ReportFieldsPanel.Enabled = enabled;
        }

        /// <summary>
        /// Exceptions from the rebuild are written to the output window instead of escaping the
        /// thread-pool thread.
        /// </summary>
        private void StartPopulateFindFieldsForReport()
        {
            ThreadPool.QueueUserWorkItem(ctx =>
            {
                try
                {
                    PopulateFindFieldsForReport();
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            });
        }

        /// <summary>
        /// Each keystroke starts a new rebuild, which cancels any rebuild still running.
        /// </summary>
        private void FieldToFind_TextChanged(object sender, EventArgs e)
        {
            StartPopulateFindFieldsForReport();
        }

        /// <summary>
        /// Names already in the list box are not added again, and Union drops duplicates when
        /// merging with the parent's saved fields, so repeated adds are harmless. Also called with
        /// null arguments on a double-click.
        /// </summary>
        private void AddFieldToReport_Click(object sender, EventArgs e)
        {
            List<string> fieldsToAdd = new List<string>();
            foreach (ListViewItem selectedItem in FindFieldsForReport.SelectedItems)
            {
                var field = ((FieldAndType) selectedItem.Tag).FieldName;
                fieldsToAdd.Add(field);
                if (!FieldsInReport.Items.Contains(field))
                {
                    FieldsInReport.Items.Add(field);
                }
            }

            _parent.SelectedFields = _parent.SelectedFields.Union(fieldsToAdd).Distinct().ToArray();
            FindFieldsForReport.SelectedItems.Clear();
        }

        private void RemoveFieldFromReport_Click(object sender, EventArgs e)
        {
            // Selected names are copied first because removing items from the list box changes its
            // SelectedItems collection during enumeration.
            List<string> selectedFieldsToRemove = new List<string>();
            foreach (var item in FieldsInReport.SelectedItems)
            {
                selectedFieldsToRemove.Add((string) item);
            }

            foreach (string fieldName in selectedFieldsToRemove)
            {
                FieldsInReport.Items.Remove(fieldName);                
            }

            // Every saved entry equal to a removed name is dropped.
            _parent.SelectedFields = _parent.SelectedFields.Where(f => !selectedFieldsToRemove.Contains(f)).ToArray();
        }

        private void FindFieldsForReport_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            AddFieldToReport_Click(null, null);
        }

        private void FieldsInReport_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            RemoveFieldFromReport_Click(null, null);
        }

        private void ReportName_TextChanged(object sender, EventArgs e)
        {
            if (!_suppressChanges)
            {
                _parent.ReportName = ReportName.Text;
            }
        }

        /// <summary>
        /// Appends the selected type's extension when the name contains no dot, e.g. "Summary"
        /// becomes "Summary.html" with DefaultExtension "html"; a name with any dot, even "v1.2
        /// Summary", is left alone.
        /// </summary>
        private void ReportName_Leave(object sender, EventArgs e)
        {
            if (!ReportName.Text.Contains(".") && ReportType.SelectedItem != null)
            {
                ReportName.Text = ReportName.Text + "." + ((ItemReportHandlerWrapper) ReportType.SelectedItem).ReportHandler.DefaultExtension;
            }
        }

        /// <summary>
        /// Mirrors the panel's enabled state onto the controls inside it.
        /// </summary>
        private void ReportFieldsPanel_EnabledChanged(object sender, EventArgs e)
        {
            bool enabled = ReportFieldsPanel.Enabled;
            FindFieldsForReport.Enabled = enabled;
            FieldToFind.Enabled = enabled;
            FieldsInReport.Enabled = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-generated layout; the event subscriptions here connect the controls to the
        /// handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectReportControl));
            this.label1 = new System.Windows.Forms.Label();
            this.EnableProjectReport = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ReportType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.ReportName = new System.Windows.Forms.TextBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.ReportFieldsPanel = new System.Windows.Forms.Panel();
            this.FieldToFind = new System.Windows.Forms.TextBox();
            this.RemoveFieldFromReport = new System.Windows.Forms.Button();
            this.AddFieldToReport = new System.Windows.Forms.Button();
            this.SearchIcon = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.FieldsInReport = new System.Windows.Forms.ListBox();
            this.FindFieldsForReport = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.ReportFieldsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SearchIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(649, 26);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // EnableProjectReport
            // 
            this.EnableProjectReport.AutoSize = true;
            this.EnableProjectReport.Location = new System.Drawing.Point(6, 32);
            this.EnableProjectReport.Name = "EnableProjectReport";
            this.EnableProjectReport.Size = new System.Drawing.Size(130, 17);
            this.EnableProjectReport.TabIndex = 1;
            this.EnableProjectReport.Text = "Enable Project Report";
            this.EnableProjectReport.UseVisualStyleBackColor = true;
            this.EnableProjectReport.CheckedChanged += new System.EventHandler(this.EnableProjectReport_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Report Name:";
            // 
            // ReportType
            // 
            this.ReportType.FormattingEnabled = true;
            this.ReportType.Location = new System.Drawing.Point(113, 55);
            this.ReportType.Name = "ReportType";
            this.ReportType.Size = new System.Drawing.Size(282, 21);
            this.ReportType.TabIndex = 3;
            this.ReportType.SelectedIndexChanged += new System.EventHandler(this.ReportType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(69, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Report Type:";
            // 
            // ReportName
            // 
            this.ReportName.Location = new System.Drawing.Point(113, 82);
            this.ReportName.Name = "ReportName";
            this.ReportName.Size = new System.Drawing.Size(245, 20);
            this.ReportName.TabIndex = 5;
            this.ReportName.TextChanged += new System.EventHandler(this.ReportName_TextChanged);
            this.ReportName.Leave += new System.EventHandler(this.ReportName_Leave);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(1, 1);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(3, 109);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(649, 29);
            this.label6.TabIndex = 13;
            this.label6.Text = resources.GetString("label6.Text");
            // 
            // ReportFieldsPanel
            // 
            this.ReportFieldsPanel.Controls.Add(this.FieldToFind);
            this.ReportFieldsPanel.Controls.Add(this.RemoveFieldFromReport);
            this.ReportFieldsPanel.Controls.Add(this.AddFieldToReport);
            this.ReportFieldsPanel.Controls.Add(this.SearchIcon);
            this.ReportFieldsPanel.Controls.Add(this.label5);
            this.ReportFieldsPanel.Controls.Add(this.FieldsInReport);
            this.ReportFieldsPanel.Controls.Add(this.FindFieldsForReport);
            this.ReportFieldsPanel.Controls.Add(this.label4);
            this.ReportFieldsPanel.Location = new System.Drawing.Point(0, 141);
            this.ReportFieldsPanel.Name = "ReportFieldsPanel";
            this.ReportFieldsPanel.Size = new System.Drawing.Size(700, 318);
            this.ReportFieldsPanel.TabIndex = 14;
            this.ReportFieldsPanel.EnabledChanged += new System.EventHandler(this.ReportFieldsPanel_EnabledChanged);
            // 
            // FieldToFind
            // 
            this.FieldToFind.Location = new System.Drawing.Point(195, 8);
            this.FieldToFind.Name = "FieldToFind";
            this.FieldToFind.Size = new System.Drawing.Size(143, 20);
            this.FieldToFind.TabIndex = 14;
            this.FieldToFind.TextChanged += new System.EventHandler(this.FieldToFind_TextChanged);
            // 
            // RemoveFieldFromReport
            // 
            this.RemoveFieldFromReport.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.RemoveFieldFromReport.Location = new System.Drawing.Point(364, 92);
            this.RemoveFieldFromReport.Name = "RemoveFieldFromReport";
            this.RemoveFieldFromReport.Size = new System.Drawing.Size(31, 23);
            this.RemoveFieldFromReport.TabIndex = 17;
            this.RemoveFieldFromReport.Text = "ç";
            this.RemoveFieldFromReport.UseVisualStyleBackColor = true;
            this.RemoveFieldFromReport.Click += new System.EventHandler(this.RemoveFieldFromReport_Click);
            // 
            // AddFieldToReport
            // 
            this.AddFieldToReport.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.AddFieldToReport.Location = new System.Drawing.Point(364, 63);
            this.AddFieldToReport.Name = "AddFieldToReport";
            this.AddFieldToReport.Size = new System.Drawing.Size(31, 23);
            this.AddFieldToReport.TabIndex = 16;
            this.AddFieldToReport.Text = "è";
            this.AddFieldToReport.UseVisualStyleBackColor = true;
            this.AddFieldToReport.Click += new System.EventHandler(this.AddFieldToReport_Click);
            // 
            // SearchIcon
            // 
            this.SearchIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.SearchIcon.Location = new System.Drawing.Point(338, 8);
            this.SearchIcon.Name = "SearchIcon";
            this.SearchIcon.Size = new System.Drawing.Size(20, 20);
            this.SearchIcon.TabIndex = 19;
            this.SearchIcon.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 11);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(147, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Find fields to include in report:";
            // 
            // FieldsInReport
            // 
            this.FieldsInReport.FormattingEnabled = true;
            this.FieldsInReport.Location = new System.Drawing.Point(401, 33);
            this.FieldsInReport.Name = "FieldsInReport";
            this.FieldsInReport.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.FieldsInReport.Size = new System.Drawing.Size(283, 277);
            this.FieldsInReport.TabIndex = 20;
            this.FieldsInReport.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.FieldsInReport_MouseDoubleClick);
            // 
            // FindFieldsForReport
            // 
            this.FindFieldsForReport.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.FindFieldsForReport.FullRowSelect = true;
            this.FindFieldsForReport.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.FindFieldsForReport.LabelWrap = false;
            this.FindFieldsForReport.Location = new System.Drawing.Point(6, 34);
            this.FindFieldsForReport.Name = "FindFieldsForReport";
            this.FindFieldsForReport.ShowItemToolTips = true;
            this.FindFieldsForReport.Size = new System.Drawing.Size(352, 276);
            this.FindFieldsForReport.SmallImageList = this.imageList1;
            this.FindFieldsForReport.TabIndex = 15;
            this.FindFieldsForReport.UseCompatibleStateImageBehavior = false;
            this.FindFieldsForReport.View = System.Windows.Forms.View.Details;
            this.FindFieldsForReport.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.FindFieldsForReport_MouseDoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 310;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(398, 11);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(167, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = "Additional fields included in report:";
            // 
            // ProjectReportControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ReportFieldsPanel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ReportName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ReportType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.EnableProjectReport);
            this.Controls.Add(this.label1);
            this.Name = "ProjectReportControl";
            this.Size = new System.Drawing.Size(736, 462);
            this.ReportFieldsPanel.ResumeLayout(false);
            this.ReportFieldsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SearchIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Nested type: ItemReportHandlerComparer

        /// <summary>
        /// Treats two handlers as equal when their ReportType values match; a null on either side
        /// is never equal, and GetHashCode uses the same ReportType so Distinct groups handlers
        /// consistently.
        /// </summary>
        private class ItemReportHandlerComparer : IEqualityComparer<IItemReportHandler>
        {
            #region IEqualityComparer<IItemReportHandler> Members

            public bool Equals(IItemReportHandler x, IItemReportHandler y)
            {
                return (x != null && y != null && x.ReportType == y.ReportType);
            }

            public int GetHashCode(IItemReportHandler obj)
            {
                return obj.ReportType.GetHashCode();
            }

            #endregion
        }

        #endregion

        #region Nested type: ItemReportHandlerWrapper

        /// <summary>
        /// Combo box item whose ToString supplies the displayed friendly name; the selected item is
        /// cast back to this type to reach its handler.
        /// </summary>
        private class ItemReportHandlerWrapper
        {
            public IItemReportHandler ReportHandler { get; set; }

            public override string ToString()
            {
                return ReportHandler.ReportTypeFriendlyName;
            }
        }

        #endregion
    }
}
