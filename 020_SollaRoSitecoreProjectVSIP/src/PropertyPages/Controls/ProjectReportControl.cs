/*
 * Lets the user configure a project report: whether it is enabled, its report type, its output
 * file name and extra fields to include. ReloadProperties checks the project's connector settings,
 * loads the report handlers, fetches the field lists from the connector service and fills the
 * controls from the parent page. It then starts a thread-pool run that builds the searchable field
 * list. Event handlers write user edits back to the parent page, but skip this while
 * _suppressChanges is set during a reload. Each change to the field list view goes through
 * Support.DispatchToUIThread, and a new run sets an abort flag and waits until the running one has
 * finished.
 */
using EnvDTE;
using Hedgehog.LicensingV3.Client;
using SollaRo.SitecoreProject.Tasks.ReportGenerator.Engine;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using SollaRo.SitecoreProject.VSIP.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public class ProjectReportControl : TDSPropertyControlPageBase
    {
        /// <summary>
        /// Set by a newly starting populate run while another run is active; the active run checks
        /// it after each section and returns early.
        /// </summary>
        private bool _abortFindFieldUpdate;
        private ProjectReportPropertyPage _parent;
        /// <summary>
        /// True during ReloadProperties so that handlers fired by programmatic control updates do
        /// not write the same values back to _parent.
        /// </summary>
        private bool _suppressChanges;
        private TdsServiceSoapClient _client;
        /// <summary>
        /// Field lists grouped by section, as returned by the service; replaced with an empty array
        /// when the connector is not configured.
        /// </summary>
        private SitecoreFieldList[] _allFields;
        /// <summary>
        /// True while a populate run is in progress; the run clears it in its finally block, which
        /// releases any waiting run.
        /// </summary>
        private bool _populatingFieldFields;
        /// <summary>
        /// Extension, with its leading dot, of the report type whose extension ReportName is
        /// assumed to carry; null until a handler matches the saved type or the user picks one.
        /// </summary>
        private string _oldExtension;
        /// <summary>
        /// Makes the wait-then-claim of _populatingFieldFields atomic, so two starting runs cannot
        /// both proceed.
        /// </summary>
        private readonly object _populateLock = new object();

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
        /// InitializeComponent must run first because BuildControlPropertyMap and the icon setup
        /// reference the controls it creates.
        /// </summary>
        public ProjectReportControl(ProjectReportPropertyPage parent) : base(parent)
        {
            this._parent = parent;
            InitializeComponent();
            BuildControlPropertyMap();

            // set up field selection icons
            SearchIcon.BackgroundImage = Image.FromStream(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Search.png"));
        }

        protected override string HelpKey
        {
            get
            {
                return "project-report";
            }
        }


        /// <summary>
        /// Treats handlers with the same ReportType as equal, so Distinct keeps only the first
        /// handler found for each type; a null on either side never equals anything.
        /// </summary>
        private class ItemReportHandlerComparer : IEqualityComparer<IItemReportHandler>
        {
            public bool Equals(IItemReportHandler x, IItemReportHandler y)
            {
                return x != null && y != null && x.ReportType == y.ReportType;
            }
            public int GetHashCode(IItemReportHandler obj)
            {
                return obj.ReportType.GetHashCode();
            }
        }
        /// <summary>
        /// The combo box shows items through ToString, so this displays the friendly name while the
        /// selected item still carries the handler.
        /// </summary>
        private class ItemReportHandlerWrapper
        {
            public IItemReportHandler ReportHandler { get; set; }
            public override string ToString()
            {
                return ReportHandler.ReportTypeFriendlyName;
            }
        }

        /// <summary>
        /// Links each control to the project property it edits; the panel stands for the whole
        /// selected-fields list.
        /// </summary>
        private void BuildControlPropertyMap()
        {
            this.AddToControlPropertyMap(this.ReportType, "ProjectReportType");
            this.AddToControlPropertyMap(this.ReportName, "ProjectReportReportName");
            this.AddToControlPropertyMap(this.EnableProjectReport, "EnableProjectReport");
            this.AddToControlPropertyMap(this.ReportFieldsPanel, "ProjectReportSelectedFields");
        }

        internal void ReloadProperties()
        {
            // All three connector settings are required to reach the service; without them the
            // page is disabled and the field data is emptied.
            if (string.IsNullOrEmpty(((SitecoreProjectNode)this._parent.ProjectMgr).SitecoreWebUrl) ||
                string.IsNullOrEmpty(((SitecoreProjectNode)this._parent.ProjectMgr).SitecoreAccessGuid) ||
                !((SitecoreProjectNode)this._parent.ProjectMgr).InstallSitecoreConnector)
            {
                Support.ShowMessage(Properties.Resources.SelectConnectorConfig, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.Enabled = false;
                _allFields = new SitecoreFieldList[] { };
                this.FindFieldsForReport.Items.Clear();
            }
            else
            {
                this.Enabled = true;

                this._client = Utils.Support.GetTdsServiceSoapClient(((SitecoreProjectNode)this._parent.ProjectMgr));

                // Must be set before the reloads below, because they change control values and so
                // fire SelectedIndexChanged and TextChanged.
                this._suppressChanges = true;

                ReloadReportType();

                ReloadSitecoreFields();
                PopulateFieldsInReport();

                PopulateReportName();
            }

            // This runs in both branches; on the failure branch _suppressChanges is not set here,
            // so a change fires EnableProjectReport_CheckedChanged in full.
            this.EnableProjectReport.Checked = this._parent.EnableProjectReport;
            
            UpdateControlEnableStatus();
            this._suppressChanges = false;
            this.HighliteControlsInGlobalProperties(this.ToolTips);

            // Also runs on the failure branch, where the empty _allFields leaves the find list
            // cleared.
            StartPopulateFindFieldsForReport();
        }

        /// <summary>
        /// Calls the Leave handler directly so a saved name without a dot gets the selected type's
        /// extension. ReloadReportType must run first so SelectedItem is set. With a
        /// DefaultExtension of "txt", "Site" becomes "Site.txt".
        /// </summary>
        private void PopulateReportName()
        {
            this.ReportName.Text = this._parent.ReportName;
            ReportName_Leave(null, null);
        }

        private void PopulateFieldsInReport()
        {
            this.FieldsInReport.Items.Clear();
            foreach (var field in this._parent.SelectedFields)
            {
                this.FieldsInReport.Items.Add(field);
            }
        }

        /// <summary>
        /// On any failure the error is shown and logged, and _allFields keeps its previous value.
        /// </summary>
        private void ReloadSitecoreFields()
        {
            try
            {
                var project = ((SitecoreProjectNode)this._parent.ProjectMgr);
                this._allFields = Utils.Support.CallServiceWrapper(this._client, project, key => this._client.GetFieldList(key, project.SitecoreAccessGuid, project.SitecoreDatabase));
            }
            catch (Exception ex)
            {
                Support.ShowErrorMessage(String.Format(Properties.Resources.ExceptionGettingReportFields, ex.Message));
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }


        #region Find fields



        /// <summary>
        /// Called on a thread-pool thread. While an earlier run is active, this run keeps setting
        /// the abort flag and sleeps in 10 ms steps, holding the lock, until that run's finally
        /// clears _populatingFieldFields. Only then does it claim the flag.
        /// </summary>
        private void PopulateFindFieldsForReport()
        {
            lock (this._populateLock)
            {
                while (this._populatingFieldFields)
                {
                    this._abortFindFieldUpdate = true;
                    Thread.Sleep(10);
                }
                this._abortFindFieldUpdate = false;
                this._populatingFieldFields = true;
            }
            try { 
                this._populatingFieldFields = true;

                // BeginUpdate here pairs with the EndUpdate in finally, which also runs on the
                // early returns below.
                Support.DispatchToUIThread(() =>
                {
                    this.FindFieldsForReport.BeginUpdate();
                    this.FindFieldsForReport.Items.Clear();
                });

                var groupPopulated = false;

                if (this._allFields == null)
                {
                    return;
                }

                // Sections are sorted by SectionName, and fields within each section by FieldName.
                foreach (var fieldList in from f in this._allFields orderby f.SectionName select f)
                {
                    // Each whole section is built inside one dispatched delegate, so the abort
                    // flag is checked only between sections.
                    Support.DispatchToUIThread(() =>
                        {
                            var group = new ListViewGroup(fieldList.SectionName);
                            groupPopulated = false;
                            foreach (var fieldType in from f in fieldList.FieldsInSection
                                                        orderby f.FieldName
                                                        select f)
                            {
                                // An empty search shows every field; otherwise a case-insensitive
                                // substring match on the name applies, so "tit" matches both
                                // "Title" and "Page Title".
                                if (String.IsNullOrEmpty(this.FieldToFind.Text) || fieldType.FieldName.IndexOf(this.FieldToFind.Text, StringComparison.InvariantCultureIgnoreCase) != -1)
                                {
                                    // The group is added only once a field in it matches, so
                                    // sections with no matches get no heading.
                                    if (!groupPopulated)
                                    {
                                        this.FindFieldsForReport.Groups.Add(group);
                                        groupPopulated = true;
                                    }
                                    // Tag keeps the FieldAndType for AddFieldToReport_Click; the
                                    // text reads as "name (type)".
                                    var item = new ListViewItem(group)
                                    {
                                        IndentCount = 30,
                                        Tag = fieldType,
                                        Text = String.Format("{0} ({1})", fieldType.FieldName, fieldType.TypeName)
                                    };
                                    this.FindFieldsForReport.Items.Add(item);
                                }
                            }
                        });
                    if (this._abortFindFieldUpdate)
                    {
                        return;
                    }
                }
            }
            finally
            {
                this._populatingFieldFields = false;
                Support.DispatchToUIThread(() =>
                    {
                        this.FindFieldsForReport.EndUpdate();
                    });
            }
        }

        /// <summary>
        /// Clears the combo box, lists one handler per report type and selects the one matching the
        /// parent's saved type, recording its extension. If no handler matches, nothing is selected
        /// and _oldExtension is left unchanged.
        /// </summary>
        private void ReloadReportType()
        {
            this.ReportType.Items.Clear();
            this.ReportType.Text = "";
            this.ReportType.SelectedIndex = -1;
            this.ReportType.SelectedText = "";
            var instances = ItemReportHandlerManager.FindReportHandlers().Where(rh => rh is IItemReportHandler).Select(rh => rh as IItemReportHandler).Distinct(new ItemReportHandlerComparer());
            foreach (var instance in instances)
            {
                var index = this.ReportType.Items.Add(new ItemReportHandlerWrapper { ReportHandler = instance });
                if (instance.ReportType == this._parent.ProjectReportType)
                {
                    this.ReportType.SelectedIndex = index;
                    _oldExtension = "." + instance.DefaultExtension;
                }
            }
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Swaps the name's extension for the new type's. For example, "Site.html" with
        /// _oldExtension ".html" becomes "Site.csv" when the new type's extension is "csv". A name
        /// not ending in the old extension is left alone. When _oldExtension is null, the new
        /// extension is appended.
        /// </summary>
        private void ReportType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                if (this.ReportType.SelectedItem != null)
                {
                    this._parent.ProjectReportType = ((ItemReportHandlerWrapper)this.ReportType.SelectedItem).ReportHandler.ReportType;
                    var extension = "." + ((ItemReportHandlerWrapper)this.ReportType.SelectedItem).ReportHandler.DefaultExtension;
                    if (!String.IsNullOrEmpty(_oldExtension) && this.ReportName.Text.ToLower().EndsWith(_oldExtension.ToLower()))
                    {
                        this.ReportName.Text = this.ReportName.Text.Substring(0, this.ReportName.Text.Length - _oldExtension.Length) + extension;
                    }
                    else if (_oldExtension == null)
                    {
                        this.ReportName.Text = this.ReportName.Text + extension;
                    }
                    _oldExtension = extension;
                }
            }
        }
        /// <summary>
        /// Besides saving the flag, this gives a blank report name the project's caption as a
        /// default.
        /// </summary>
        private void EnableProjectReport_CheckedChanged(object sender, EventArgs e)
        {
            if (!this._suppressChanges)
            {
                this._parent.EnableProjectReport = this.EnableProjectReport.Checked;
                UpdateControlEnableStatus();

                if (String.IsNullOrEmpty(this.ReportName.Text))
                {
                    this.ReportName.Text = this._parent.ProjectMgr.Caption;
                }
            }
        }

        /// <summary>
        /// Setting the panel's Enabled fires ReportFieldsPanel_EnabledChanged, which passes the
        /// state on to the lists inside it.
        /// </summary>
        private void UpdateControlEnableStatus()
        {
            var enabled = this.EnableProjectReport.Checked;
            this.ReportType.Enabled = enabled;
            this.ReportName.Enabled = enabled;
            this.ReportFieldsPanel.Enabled = enabled;
        }

        /// <summary>
        /// Exceptions are written to the output window instead of escaping the worker thread.
        /// </summary>
        private void StartPopulateFindFieldsForReport()
        {
            ThreadPool.QueueUserWorkItem(ctx => {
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
        /// Every keystroke starts a new run, which aborts the run in progress before rebuilding
        /// with the current text.
        /// </summary>
        private void FieldToFind_TextChanged(object sender, EventArgs e)
        {
            StartPopulateFindFieldsForReport();
        }

        /// <summary>
        /// Stores field names, not the FieldAndType objects, in both the list box and the parent.
        /// Union already drops duplicates, so names already selected are not added twice. The
        /// selection is cleared afterwards so a second click adds nothing.
        /// </summary>
        private void AddFieldToReport_Click(object sender, EventArgs e)
        {
            var fieldsToAdd = new List<String>();
            foreach(var item in this.FindFieldsForReport.SelectedItems) 
            {
                var field = (FieldAndType)((ListViewItem)item).Tag;
                var fieldName = field.FieldName;
                fieldsToAdd.Add(fieldName);
                if (!this.FieldsInReport.Items.Contains(fieldName))
                { 
                    this.FieldsInReport.Items.Add(fieldName);
                }
            }
            this._parent.SelectedFields = this._parent.SelectedFields.Union(fieldsToAdd).Distinct().ToArray();
            this.FindFieldsForReport.SelectedItems.Clear();
        }

        private void RemoveFieldFromReport_Click(object sender, EventArgs e)
        {
            // The selection is copied first because removing items from the ListBox changes
            // SelectedItems while it is being enumerated.
            var selectedFieldsToRemove = new List<object>();
            foreach(var item in this.FieldsInReport.SelectedItems) 
            {
                selectedFieldsToRemove.Add(item);
            }
            foreach (var item in selectedFieldsToRemove)
            {
                this.FieldsInReport.Items.Remove(item);
            }
            // Entries are strings, so Contains matches them by value against the parent's names.
            this._parent.SelectedFields = this._parent.SelectedFields.Where(f => !selectedFieldsToRemove.Contains(f)).ToArray();
        }

        /// <summary>
        /// Adds every selected row, which includes the row that was double-clicked.
        /// </summary>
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
            if (!this._suppressChanges)
            {
                _parent.ReportName = this.ReportName.Text;
            }
        }

        /// <summary>
        /// Only a name containing no dot at all gets an extension: "Site" becomes
        /// "Site.&lt;ext&gt;", while "Site.v2" is left as it is.
        /// </summary>
        private void ReportName_Leave(object sender, EventArgs e)
        {
            if (!this.ReportName.Text.Contains(".") && this.ReportType.SelectedItem != null)
            {
                this.ReportName.Text = this.ReportName.Text + "." + ((ItemReportHandlerWrapper)this.ReportType.SelectedItem).ReportHandler.DefaultExtension;
            }
        }

        /// <summary>
        /// Passes the panel's state explicitly to the find box and both lists.
        /// </summary>
        private void ReportFieldsPanel_EnabledChanged(object sender, EventArgs e)
        {
            var enabled = ReportFieldsPanel.Enabled;
            this.FindFieldsForReport.Enabled = enabled;
            this.FieldToFind.Enabled = enabled;
            this.FieldsInReport.Enabled = enabled;
        }
        #endregion

        /// <summary>
        /// components owns imageList1 and ToolTips, which are created with it in
        /// InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, positions and wires every control and its event handlers; the report field
        /// controls are placed inside ReportFieldsPanel, so they follow its enabled state.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectReportControl));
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
            this.label1.Location = new System.Drawing.Point(4, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(925, 34);
            this.label1.TabIndex = 0;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // EnableProjectReport
            // 
            this.EnableProjectReport.AutoSize = true;
            this.EnableProjectReport.Location = new System.Drawing.Point(8, 39);
            this.EnableProjectReport.Margin = new System.Windows.Forms.Padding(4);
            this.EnableProjectReport.Name = "EnableProjectReport";
            this.EnableProjectReport.Size = new System.Drawing.Size(169, 21);
            this.EnableProjectReport.TabIndex = 1;
            this.EnableProjectReport.Text = "Enable Project Report";
            this.EnableProjectReport.UseVisualStyleBackColor = true;
            this.EnableProjectReport.CheckedChanged += new System.EventHandler(this.EnableProjectReport_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 105);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 17);
            this.label2.TabIndex = 4;
            this.label2.Text = "Report Name:";
            // 
            // ReportType
            // 
            this.ReportType.FormattingEnabled = true;
            this.ReportType.Location = new System.Drawing.Point(151, 68);
            this.ReportType.Margin = new System.Windows.Forms.Padding(4);
            this.ReportType.Name = "ReportType";
            this.ReportType.Size = new System.Drawing.Size(375, 24);
            this.ReportType.TabIndex = 3;
            this.ReportType.SelectedIndexChanged += new System.EventHandler(this.ReportType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 71);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 17);
            this.label3.TabIndex = 2;
            this.label3.Text = "Report Type:";
            // 
            // ReportName
            // 
            this.ReportName.Location = new System.Drawing.Point(151, 101);
            this.ReportName.Margin = new System.Windows.Forms.Padding(4);
            this.ReportName.Name = "ReportName";
            this.ReportName.Size = new System.Drawing.Size(325, 22);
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
            this.label6.Location = new System.Drawing.Point(4, 134);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(865, 36);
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
            this.ReportFieldsPanel.Location = new System.Drawing.Point(0, 174);
            this.ReportFieldsPanel.Margin = new System.Windows.Forms.Padding(4);
            this.ReportFieldsPanel.Name = "ReportFieldsPanel";
            this.ReportFieldsPanel.Size = new System.Drawing.Size(933, 391);
            this.ReportFieldsPanel.TabIndex = 14;
            this.ReportFieldsPanel.EnabledChanged += new System.EventHandler(this.ReportFieldsPanel_EnabledChanged);
            // 
            // FieldToFind
            // 
            this.FieldToFind.Location = new System.Drawing.Point(260, 10);
            this.FieldToFind.Margin = new System.Windows.Forms.Padding(4);
            this.FieldToFind.Name = "FieldToFind";
            this.FieldToFind.Size = new System.Drawing.Size(189, 22);
            this.FieldToFind.TabIndex = 14;
            this.FieldToFind.TextChanged += new System.EventHandler(this.FieldToFind_TextChanged);
            // 
            // RemoveFieldFromReport
            // 
            this.RemoveFieldFromReport.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.RemoveFieldFromReport.Location = new System.Drawing.Point(485, 113);
            this.RemoveFieldFromReport.Margin = new System.Windows.Forms.Padding(4);
            this.RemoveFieldFromReport.Name = "RemoveFieldFromReport";
            this.RemoveFieldFromReport.Size = new System.Drawing.Size(41, 28);
            this.RemoveFieldFromReport.TabIndex = 17;
            this.RemoveFieldFromReport.Text = "ç";
            this.RemoveFieldFromReport.UseVisualStyleBackColor = true;
            this.RemoveFieldFromReport.Click += new System.EventHandler(this.RemoveFieldFromReport_Click);
            // 
            // AddFieldToReport
            // 
            this.AddFieldToReport.Font = new System.Drawing.Font("Wingdings", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.AddFieldToReport.Location = new System.Drawing.Point(485, 78);
            this.AddFieldToReport.Margin = new System.Windows.Forms.Padding(4);
            this.AddFieldToReport.Name = "AddFieldToReport";
            this.AddFieldToReport.Size = new System.Drawing.Size(41, 28);
            this.AddFieldToReport.TabIndex = 16;
            this.AddFieldToReport.Text = "è";
            this.AddFieldToReport.UseVisualStyleBackColor = true;
            this.AddFieldToReport.Click += new System.EventHandler(this.AddFieldToReport_Click);
            // 
            // SearchIcon
            // 
            this.SearchIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.SearchIcon.Location = new System.Drawing.Point(451, 10);
            this.SearchIcon.Margin = new System.Windows.Forms.Padding(4);
            this.SearchIcon.Name = "SearchIcon";
            this.SearchIcon.Size = new System.Drawing.Size(27, 25);
            this.SearchIcon.TabIndex = 19;
            this.SearchIcon.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 14);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(198, 17);
            this.label5.TabIndex = 13;
            this.label5.Text = "Find fields to include in report:";
            // 
            // FieldsInReport
            // 
            this.FieldsInReport.FormattingEnabled = true;
            this.FieldsInReport.ItemHeight = 16;
            this.FieldsInReport.Location = new System.Drawing.Point(535, 41);
            this.FieldsInReport.Margin = new System.Windows.Forms.Padding(4);
            this.FieldsInReport.Name = "FieldsInReport";
            this.FieldsInReport.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.FieldsInReport.Size = new System.Drawing.Size(376, 340);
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
            this.FindFieldsForReport.Location = new System.Drawing.Point(8, 42);
            this.FindFieldsForReport.Margin = new System.Windows.Forms.Padding(4);
            this.FindFieldsForReport.Name = "FindFieldsForReport";
            this.FindFieldsForReport.ShowItemToolTips = true;
            this.FindFieldsForReport.Size = new System.Drawing.Size(468, 339);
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
            this.label4.Location = new System.Drawing.Point(531, 14);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(225, 17);
            this.label4.TabIndex = 18;
            this.label4.Text = "Additional fields included in report:";
            // 
            // ProjectReportControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ReportFieldsPanel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ReportName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ReportType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.EnableProjectReport);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ProjectReportControl";
            this.Size = new System.Drawing.Size(981, 569);
            this.ReportFieldsPanel.ResumeLayout(false);
            this.ReportFieldsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SearchIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
