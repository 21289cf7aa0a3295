/*
 * Adds Sitecore deployment settings to the build page and hosts a WinForms control inside the
 * native property-page window. SetObjects records the selected configurations, Activate builds the
 * panel and binds values, and ApplyChanges normalises the output path and URL, then stores each
 * setting for every recorded configuration. When the control's per-user option is checked, edits
 * go into a cached per-user MSBuild document, which is saved before the project is reloaded and
 * re-bound. Settings imported from another file are not written to the project file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Build.BuildEngine;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Xml.Linq;
using Microsoft.VisualStudio.Package;
using System.Security.Permissions;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("D8D53338-EE8F-414e-B137-AE28B50D30AE")]
    public class SitecoreBuildPropertyPage : BuildPropertyPage
    {
        /// <summary>
        /// Stored as the member name and parsed back by name in BindProperties; missing or unknown
        /// text falls back to Ignore.
        /// </summary>
        public enum RecursiveDeployActions
        {
            Ignore,
            Delete,
            SitecoreRecycle,
            HedgehogRecycle
        }

        private string _sitecoreWebUrl;
        private string _sitecoreDeployFolder;
        private string _sitecoreAccessGuid;
        private bool _installSitecoreConnector;
        /// <summary>
        /// Created once and reused across activations; Deactivate only detaches it from the panel.
        /// </summary>
        private SitecoreBuildProperties _propertiesControl;
        private RecursiveDeployActions _recursiveDeployAction;
         /// <summary>
         /// Snapshot of evaluated properties, taken lazily by IsPropertyPerUser and cleared on
         /// every BindProperties so the checks see reloaded values.
         /// </summary>
         private Microsoft.Build.BuildEngine.BuildPropertyGroup _currentProperties;
        /// <summary>
        /// Filled by SetObjects; ApplyChanges writes every setting once per entry.
        /// </summary>
        private List<ProjectConfig> _activeProjectConfigs = new List<ProjectConfig>();
         /// <summary>
         /// True between Activate and Deactivate; SetObjects re-binds only while this is set.
         /// </summary>
         private bool _active;
        private Panel _controlHolder;
        /// <summary>
        /// Loaded on first use, edited in memory by SetPerUserConfigProperty and saved by
        /// ApplyChanges.
        /// </summary>
        XDocument _perUserFile;

        public SitecoreBuildPropertyPage()
        {
            _propertiesControl = new SitecoreBuildProperties(this);
        }

        [System.ComponentModel.Description("The URL of the sitecore instance.")]
        [System.ComponentModel.DisplayName("SitecoreWebUrl")]
        [System.ComponentModel.Category("Sitecore")]
        public string SitecoreWebUrl
        {
            get { return _sitecoreWebUrl; }
            set { _sitecoreWebUrl = value; IsDirty = true; }
        }

        [System.ComponentModel.DisplayName("SitecoreDeployFolder")]
        [System.ComponentModel.Description("The folder to deploy the sitecore files to.")]
        [System.ComponentModel.Category("Sitecore")]
        public string SitecoreDeployFolder
        {
            get { return _sitecoreDeployFolder; }
            set { _sitecoreDeployFolder = value; IsDirty = true; }
        }

        [System.ComponentModel.DisplayName("SitecoreAccessGuid")]
        [System.ComponentModel.Description("Access Guid sitecore object access")]
        [System.ComponentModel.Category("Sitecore")]
        public string SitecoreAccessGuid
        {
            get { return _sitecoreAccessGuid; }
            set { _sitecoreAccessGuid = value; IsDirty = true; }
        }

        [System.ComponentModel.DisplayName("InstallSitecoreConnector")]
        [System.ComponentModel.Description("If true, the sitecore connector is deployed with the build")]
        [System.ComponentModel.Category("Sitecore")]
        public bool InstallSitecoreConnector
        {
            get { return _installSitecoreConnector; }
            set { _installSitecoreConnector = value; IsDirty = true; }
        }

        [System.ComponentModel.DisplayName("RecursiveDeployAction")]
        [System.ComponentModel.Description("Action to take when an item isn't in the project during the deployment.")]
        [System.ComponentModel.Category("Sitecore")]
        public RecursiveDeployActions RecursiveDeployAction
        {
            get { return _recursiveDeployAction; }
            set { _recursiveDeployAction = value; IsDirty = true; }
        }

        /// <summary>
        /// Returns true if the _sitecoreWebUrl can be saved per user.
        /// </summary>
        internal bool IsSitecoreWebUrlPerUser
        {
            get { return IsPropertyPerUser("SitecoreWebUrl"); }
        }

        internal bool IsSitecoreDeployFolderPerUser
        {
            get { return IsPropertyPerUser("SitecoreDeployFolder"); }
        }

        internal bool IsInstallSitecoreConnectorPerUser
        {
            get { return IsPropertyPerUser("InstallSitecoreConnector"); }
        }

        internal bool IsSitecoreAccessGuidPerUser
        {
            get { return IsPropertyPerUser("SitecoreAccessGuid"); }
        }

        internal bool IsRecursiveDeployActionPerUser
        {
            get { return IsPropertyPerUser("RecursiveDeployAction"); }
        }

        /// <summary>
        /// Judges only the first configuration from GetProjectConfigurations: on first use it
        /// switches the project to it, snapshots the evaluated properties, then calls
        /// SetCurrentConfiguration, and later calls reuse the snapshot. A property counts as
        /// per-user only when it is defined and IsImported is true; an undefined one gives false.
        /// Throws when no configuration is returned.
        /// </summary>
        private bool IsPropertyPerUser(string propertyName)
        {
            if (_currentProperties == null)
            {
                ProjectConfig[] cfgs = GetProjectConfigurations();
                if (cfgs.Length == 0)
                    throw new InvalidOperationException("TDS can't find current config");

                ProjectMgr.SetConfiguration(cfgs[0].ConfigName);
                _currentProperties = ProjectMgr.BuildProject.EvaluatedProperties;
                ProjectMgr.SetCurrentConfiguration();
            }

            BuildProperty buildProperty = _currentProperties[propertyName];
            return buildProperty != null && buildProperty.IsImported;
        }

        /// <summary>
        /// Clearing the snapshot forces fresh per-user checks. Any SystemException while reading
        /// becomes an ApplicationException asking the user to check that the current configuration
        /// exists.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                base.BindProperties();
                _currentProperties = null;

                if (ProjectMgr == null)
                    return; // maybe project has been closed or something?

                _sitecoreDeployFolder = GetConfigProperty("SitecoreDeployFolder");

                _sitecoreWebUrl = GetConfigProperty("SitecoreWebUrl");
                _sitecoreAccessGuid = GetConfigProperty("SitecoreAccessGuid");
                // Missing or non-boolean text leaves the field false.
                bool.TryParse(GetConfigProperty("InstallSitecoreConnector"), out _installSitecoreConnector);
                try
                {
                    // Enum.Parse is case-sensitive here and throws on null, empty or unknown text,
                    // so "delete" or an empty value ends up as Ignore.
                    _recursiveDeployAction = (RecursiveDeployActions)Enum.Parse(typeof(RecursiveDeployActions), GetConfigProperty("RecursiveDeployAction"));
                }
                catch (Exception)
                {
                    _recursiveDeployAction = RecursiveDeployActions.Ignore;
                }

                _propertiesControl.ReloadProperties();
            }
            catch (SystemException)
            {
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }

        }

        /// <summary>
        /// Paths are cleaned first so both base.ApplyChanges and the loop store the normalised
        /// values; the per-user choice is read once and applied to all five settings.
        /// </summary>
        protected override int ApplyChanges()
        {
            CleanOutputPath();
            CleanSitecoreWebUrl();
            base.ApplyChanges();
            bool isSavingPerUser = _propertiesControl.IsEditUserFileChecked;

            foreach (ProjectConfig cfg in this._activeProjectConfigs)
            {
                SetPerUserConfigProperty("SitecoreDeployFolder", this._sitecoreDeployFolder,
                                         this.IsSitecoreDeployFolderPerUser, isSavingPerUser, cfg);
                SetPerUserConfigProperty("SitecoreWebUrl", this._sitecoreWebUrl,
                                         this.IsSitecoreWebUrlPerUser, isSavingPerUser, cfg);
                SetPerUserConfigProperty("SitecoreAccessGuid", this.SitecoreAccessGuid, IsSitecoreAccessGuidPerUser, isSavingPerUser, cfg);
                SetPerUserConfigProperty("InstallSitecoreConnector", _installSitecoreConnector.ToString(),
                                         this.IsInstallSitecoreConnectorPerUser, isSavingPerUser, cfg);
                SetPerUserConfigProperty("RecursiveDeployAction", _recursiveDeployAction.ToString(),
                                         this.IsRecursiveDeployActionPerUser, isSavingPerUser, cfg);
            }

            // The output path is captured before the reload and written back afterwards, then the
            // fields are re-bound from the reloaded project.
            if (isSavingPerUser)
            {
                GetPerUserFile().Save(Support.CreatePerUserFile((SitecoreProjectNode)ProjectMgr));

                string savedPath = OutputPath;
                ((SitecoreProjectNode)ProjectMgr).ReloadProject();
                this.SetConfigProperty(BuildPropertyPageTag.OutputPath.ToString(), savedPath);
                BindProperties();
            }

            IsDirty = false;
            return VSConstants.S_OK;
        }

        private void CleanSitecoreWebUrl()
        {
            if (string.IsNullOrEmpty(this.SitecoreWebUrl))
                return;

            this.SitecoreWebUrl = this.SitecoreWebUrl.Replace('\\', '/');
            if (!this.SitecoreWebUrl.StartsWith("http://") && !this.SitecoreWebUrl.StartsWith("https://"))
                this.SitecoreWebUrl = "http://" + this.SitecoreWebUrl;
        }

        /// <summary>
        /// A path not starting with .\ or ..\ triggers a warning and becomes .\ plus the active
        /// configuration name, so "C:\out" with Debug active ends as ".\Debug\"; a trailing
        /// backslash is always ensured.
        /// </summary>
        private void CleanOutputPath()
        {
            if (!OutputPath.StartsWith(@".\") && !OutputPath.StartsWith(@"..\"))
            {
                Support.ShowMessage(Resources.OutputPathMustBeRelative, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                OutputPath = @".\" + ((SitecoreProjectNode)ProjectMgr).ActiveConfigurationName;
            }
            if (!OutputPath.EndsWith("\\"))
                OutputPath += "\\";
        }

        /// <summary>
        /// Without per-user saving, the value goes into the project file unless the property is
        /// currently imported. With per-user saving, an unchanged value is skipped; otherwise the
        /// configuration's group in the per-user document gets the element, creating it if absent,
        /// or loses it when the value is null or empty.
        /// </summary>
        private void SetPerUserConfigProperty(string propertyName, string value, bool isPerUser, bool isSavingPerUser, ProjectConfig cfg)
        {
            if (!isSavingPerUser)
            {
                if (!isPerUser)
                    SetConfigProperty(propertyName, value);
                return;
            }

            string currentValue = GetConfigProperty(propertyName);
            if (currentValue == value)
                return;

            XDocument file = GetPerUserFile();
            XElement pg = FindActivePropertyGroup(file, cfg.ConfigName);
            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            XElement element = pg.Element(ns + propertyName);
            if (string.IsNullOrEmpty(value))
            {
                if (element != null)
                    element.Remove();
            }
            else
            {
                if (element == null)
                {
                    element = new XElement(ns + propertyName);
                    pg.Add(element);
                }
                element.Value = value;
            }
        }

        /// <summary>
        /// Returns the first PropertyGroup whose trimmed Condition equals '$(Configuration)' ==
        /// 'name' exactly. If none matches, it appends a new group to the Project root, so repeat
        /// calls for the same configuration reuse it. Conditions with other spacing or a Platform
        /// test are not matched.
        /// </summary>
        private XElement FindActivePropertyGroup(XDocument perUserFile, string configName)
        {
            XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            XElement root = perUserFile.Element(ns + "Project");
            XElement pg = (from elem in root.Elements(ns + "PropertyGroup")
                           where IsSelectedCondition(elem.Attribute("Condition"), configName)
                           select elem).FirstOrDefault();
            if (pg != null)
                return pg;

            // Make the pg
            pg = new XElement(ns + "PropertyGroup");
            // The outer spaces are removed by the Trim in IsSelectedCondition, so this group
            // matches later lookups.
            pg.Add(new XAttribute("Condition", string.Format(" '$(Configuration)' == '{0}' ", configName)));
            root.Add(pg);

            return pg;
        }

        private bool IsSelectedCondition(XAttribute condition, string configName)
        {
            if (condition == null)
                return false;

            if (condition.Value.Trim() == string.Format("'$(Configuration)' == '{0}'", configName))
                return true;

            return false;
        }

        /// <summary>
        /// Later calls return the same in-memory document, unsaved edits included, even after
        /// ApplyChanges saves it.
        /// </summary>
        private XDocument GetPerUserFile()
        {
            if (_perUserFile == null)
            {
                string perUserPath = Support.CreatePerUserFile((SitecoreProjectNode)ProjectMgr);
                _perUserFile = XDocument.Load(perUserPath);
            }
            return _perUserFile;
        }

        #region IPropertyPage Members

        /// <summary>
        /// Sizes a scrolling panel to pRect[0], adds the shared control, reparents the panel's
        /// window under the host window, marks the page active and binds the values.
        /// </summary>
        public override void Activate(IntPtr parent, RECT[] pRect, int bModal)
        {
            _controlHolder = new Panel();
            _controlHolder.Location = new Point(0, 0);
            _controlHolder.Size = new Size(pRect[0].right - pRect[0].left,
                                           pRect[0].bottom - pRect[0].top);
            _controlHolder.CreateControl();
            _controlHolder.AutoScroll = true;
            _controlHolder.Controls.Add(_propertiesControl);
            NativeMethods.SetParent(_controlHolder.Handle, parent);

            _active = true;
            _controlHolder.Resize += ControlHolder_Resize;
            this.UpdateObjects();
        }

        /// <summary>
        /// Binds only when configurations and a project manager exist. The unmanaged-code demand
        /// fails for callers lacking that permission before any COM pointer work; the IUnknown
        /// reference and buffer are freed in finally even if binding throws.
        /// </summary>
        protected void UpdateObjects()
        {
            if (this.GetProjectConfigurations() != null && this.ProjectMgr != null)
            {
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();

                IntPtr pUnk = Marshal.GetIUnknownForObject(this);
                IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));

                try
                {
                    Marshal.WriteIntPtr(ptr, pUnk);
                    this.BindProperties();
                }
                finally
                {
                    if (ptr != IntPtr.Zero)
                    {
                        Marshal.FreeCoTaskMem(ptr);
                    }

                    if (pUnk != IntPtr.Zero)
                    {
                        Marshal.Release(pUnk);
                    }
                }
            }
        }

        void ControlHolder_Resize(object sender, EventArgs e)
        {
            _propertiesControl.Refresh();
        }

        public override void Show(uint cmd)
        {
        }

        /// <summary>
        /// Needs the panel from Activate; the panel's Resize handler and this Refresh both repaint
        /// the control.
        /// </summary>
        public override void Move(RECT[] pRect)
        {
            _controlHolder.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left,
                                           pRect[0].bottom - pRect[0].top);
            _propertiesControl.Refresh();
        }

        /// <summary>
        /// The control is detached before the panel is disposed, because disposing a panel disposes
        /// its child controls, and this control is reused on the next Activate.
        /// </summary>
        public override void Deactivate()
        {
            _active = false;
            if (_controlHolder != null)
            {
                _controlHolder.Controls.Remove(_propertiesControl);
                _controlHolder.Dispose();
                _controlHolder = null;
            }

        }

        /// <summary>
        /// Replaces the recorded list only when the first object is a ProjectConfig; other
        /// selections keep the previous list.
        /// </summary>
        public override void SetObjects(uint count, object[] punk)
        {
            base.SetObjects(count, punk);

            if (punk != null && punk[0] is ProjectConfig)
            {
                _activeProjectConfigs.Clear();

                for (int i = 0; i < count; i++)
                {
                    _activeProjectConfigs.Add((ProjectConfig)punk[i]);
                }
            }

            if (_active)
            {
                this.UpdateObjects();
            }
        }

        /// <summary>
        /// Only the size and title are filled; the title is the Name set in the base constructor,
        /// written to arrInfo[0].
        /// </summary>
        public override void GetPageInfo(PROPPAGEINFO[] arrInfo)
        {
            PROPPAGEINFO info = new PROPPAGEINFO();
            info.cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
            info.dwHelpContext = 0;
            info.pszDocString = null;
            info.pszHelpFile = null;
            info.pszTitle = this.Name;
            arrInfo[0] = info;
        }
        #endregion
    }

}
