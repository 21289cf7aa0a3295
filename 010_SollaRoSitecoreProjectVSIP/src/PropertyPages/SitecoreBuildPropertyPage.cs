/*
 * Hosts a COM-visible Visual Studio build property page that reads deployment settings from the
 * project configuration, shows them in a SitecoreBuildProperties control and writes them back
 * either to the project file or to a per-user MSBuild file. SetObjects records the selected
 * configurations; Activate places the control in a scrollable panel under the host window and
 * calls UpdateObjects, whose BindProperties parses each setting into a backing field and reloads
 * the control. Setters mark the page dirty; ApplyChanges writes each setting for every recorded
 * configuration and, when saving per user, saves that file, reloads the build project and binds
 * again.
 */
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using VSLangProj;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("D8D53338-EE8F-414e-B137-AE28B50D30AE")]
    public class SitecoreBuildPropertyPage :
        BuildPropertyPage
    {
        /// <summary>
        /// Backing fields filled by BindProperties and read by ApplyChanges when writing settings
        /// back.
        /// </summary>
        private string _sitecoreWebUrl;
        private string _sitecoreDeployFolder;
        private string _sitecoreAccessGuid;
        private bool _installSitecoreConnector;
        private bool _disableFileDeployment;
        private bool _lightningDeployMode;
        private bool _enableContainerDeployment;
        private SitecoreBuildProperties _propertiesControl;
        /// <summary>
        /// Parsed by name from the configuration; BindProperties falls back to Ignore when the name
        /// is missing or unknown.
        /// </summary>
        public enum RecursiveDeployActions
        {
            Ignore,
            Delete,
            SitecoreRecycle,
            HedgehogRecycle
        }
        public SitecoreBuildPropertyPage()
        {
            // Created once and reused across Activate and Deactivate cycles; Deactivate only
            // detaches it from the panel.
            _propertiesControl = new SitecoreBuildProperties(this);
        }
        public string ProjectPath { get; private set; }
        [Category("Sitecore")]
        [DisplayName("SitecoreWebUrl")]
        [Description("The URL of the sitecore instance.")]
        public string SitecoreWebUrl
        {
            get
            {
                return _sitecoreWebUrl;
            }
            set
            {
                // An equal string leaves IsDirty untouched; the bool, enum and int setters below
                // have no such check and mark the page dirty on every assignment.
                if (_sitecoreWebUrl != value)
                {
                    _sitecoreWebUrl = value;
                    IsDirty = true;
                }
            }
        }
        [Category("Sitecore")]
        [DisplayName("SitecoreDeployFolder")]
        [Description("The folder to deploy the sitecore files to.")]
        public string SitecoreDeployFolder
        {
            get
            {
                return _sitecoreDeployFolder;
            }
            set
            {
                if (_sitecoreDeployFolder != value)
                {
                    _sitecoreDeployFolder = value;
                    IsDirty = true;
                }
            }
        }
        [Category("Sitecore")]
        [DisplayName("SitecoreAccessGuid")]
        [Description("Access Guid sitecore object access")]
        public string SitecoreAccessGuid
        {
            get
            {
                return _sitecoreAccessGuid;
            }
            set
            {
                if (_sitecoreAccessGuid != value)
                {
                    _sitecoreAccessGuid = value;
                    IsDirty = true;
                }
            }
        }
        [Category("Sitecore")]
        [DisplayName("InstallSitecoreConnector")]
        [Description("If true, the sitecore connector is deployed with the build")]
        public bool InstallSitecoreConnector
        {
            get
            {
                return _installSitecoreConnector;
            }
            set
            {
                _installSitecoreConnector = value;
                IsDirty = true;
            }
        }
        private RecursiveDeployActions _recursiveDeployAction;
        [Category("Sitecore")]
        [DisplayName("RecursiveDeployAction")]
        [Description("Action to take when an item isn't in the project during the deployment.")]
        public RecursiveDeployActions RecursiveDeployAction
        {
            get
            {
                return _recursiveDeployAction;
            }
            set
            {
                _recursiveDeployAction = value;
                IsDirty = true;
            }
        }
        [Category("Sitecore")]
        [DisplayName("DisableFileDeployment")]
        [Description("If true, TDS will only deploy items")]
        public bool DisableFileDeployment
        {
            get
            {
                return _disableFileDeployment;
            }
            set
            {
                _disableFileDeployment = value;
                IsDirty = true;
            }
        }
        [Category("Sitecore")]
        [DisplayName("LightningDeployMode")]
        [Description("If true, TDS will only deploy items only if their Revision IDs in the .item file are different than the Revision IDs on the server")]
        public bool LightningDeployMode
        {
            get
            {
                return _lightningDeployMode;
            }
            set
            {
                _lightningDeployMode = value;
                IsDirty = true;
            }
        }
        [Category("Sitecore")]
        [DisplayName("EnableContainerDeployment")]
        [Description("If true, files and items are deployed to a Sitecore instance running in a container, so the deploy folder is not checked")]
        public bool EnableContainerDeployment
        {
            get
            {
                return _enableContainerDeployment;
            }
            set
            {
                _enableContainerDeployment = value;
                IsDirty = true;
            }
        }
        /// <summary>
        /// _active is true between Activate and Deactivate; SetObjects rebinds only while it is
        /// set.
        /// </summary>
        private bool _active;
        private Panel _controlHolder;
        /// <summary>
        /// Per-user MSBuild document, loaded once by GetPerUserFile and edited in memory until
        /// ApplyChanges saves it.
        /// </summary>
        private System.Xml.Linq.XDocument _perUserFile;
        private int _connectorTimeoutSeconds;

        /// <summary>
        /// Configurations last passed to SetObjects; ApplyChanges writes every setting once per
        /// entry, so an empty list means the loop writes nothing.
        /// </summary>
        private List<ProjectConfig> _activeProjectConfigs = new List<ProjectConfig>();

        [Category("Sitecore")]
        [DisplayName("ConnectorTimeoutSeconds")]
        [Description("The number of seconds the TDS will wait for Sitecore to respond to a connect request")]
        public int ConnectorTimeoutSeconds
        {
            get
            {
                return _connectorTimeoutSeconds;

            }
            set
            {
                _connectorTimeoutSeconds = value;
                IsDirty = true;
            }
        }
        /// <summary>
        /// Each per-user flag passes IsPropertyImported the same name that BindProperties reads and
        /// ApplyChanges writes; SetPerUserConfigProperty uses the flag to decide whether the
        /// project file may be written.
        /// </summary>
        internal bool IsSitecoreWebUrlPerUser
        {
            get { return IsPropertyImported("SitecoreWebUrl"); }
        }
        internal bool IsSitecoreDeployFolderPerUser
        {
            get { return IsPropertyImported("SitecoreDeployFolder"); }
        }
        internal bool IsInstallSitecoreConnectorPerUser
        {
            get { return IsPropertyImported("InstallSitecoreConnector"); }
        }
        internal bool IsSitecoreAccessGuidPerUser
        {
            get { return IsPropertyImported("SitecoreAccessGuid"); }
        }
        internal bool IsRecursiveDeployActionPerUser
        {
            get { return IsPropertyImported("RecursiveDeployAction"); }
        }
        internal bool IsDisableFileDeploymentPerUser
        {
            get { return IsPropertyImported("DisableFileDeployment"); }
        }
        internal bool IsLightningDeployModePerUser
        {
            get { return IsPropertyImported("LightningDeployMode"); }
        }
        internal bool IsConnectorTimeOutPerUser
        {
            get { return IsPropertyImported("ConnectorTimeoutSeconds"); }
        }
        internal bool IsEnableContainerDeploymentPerUser
        {
            get { return IsPropertyImported("EnableContainerDeployment"); }
        }
        protected override void BindProperties()
        {
            try
            {
                base.BindProperties();
                // Without a project manager the fields keep their old values and the control is
                // not reloaded.
                if (ProjectMgr == null)
                {
                    return;
                }
                ProjectPath = ProjectMgr.ProjectFolder;
                _sitecoreDeployFolder = GetConfigProperty("SitecoreDeployFolder");
                _sitecoreWebUrl = GetConfigProperty("SitecoreWebUrl");
                _sitecoreAccessGuid = GetConfigProperty("SitecoreAccessGuid");

                // TryParse sets the field to false when the text is missing or not a boolean.
                bool.TryParse(GetConfigProperty("InstallSitecoreConnector"), out _installSitecoreConnector);
                try
                {
                    // Enum.Parse throws on null, empty or unknown names and is case-sensitive, so
                    // e.g. "delete" also ends in the catch and becomes Ignore.
                    _recursiveDeployAction = (RecursiveDeployActions)System.Enum.Parse(typeof(RecursiveDeployActions), GetConfigProperty("RecursiveDeployAction"));
                }
                catch (Exception)
                {
                    _recursiveDeployAction = RecursiveDeployActions.Ignore;
                }
                bool.TryParse(GetConfigProperty("DisableFileDeployment"), out _disableFileDeployment);

                bool.TryParse(GetConfigProperty("LightningDeployMode"), out _lightningDeployMode);
                bool.TryParse(GetConfigProperty("EnableContainerDeployment"), out _enableContainerDeployment);


                // int.TryParse leaves zero on failure, so the default is set explicitly: an empty
                // value yields 120, while "30" yields 30.
                if (!int.TryParse(GetConfigProperty("ConnectorTimeoutSeconds"), out  _connectorTimeoutSeconds))
                {
                    _connectorTimeoutSeconds = 120;
                }

                // Runs last so the control shows the freshly parsed fields.
                _propertiesControl.ReloadProperties();
            }
            catch (SystemException)
            {
                // Any SystemException from reading or from the control reload is replaced by this
                // message, without the original exception attached.
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }
        protected override bool EditingPerUserFile
        {
            get
            {
                return _propertiesControl.IsEditUserFileChecked;
            }
        }
        protected override int ApplyChanges()
        {
            if (!OutputPath.EndsWith("\\"))
            {
                OutputPath += "\\";    // Fix the issue with TDS to have the OutputPath ends with the slash
            }

            // Base settings, including the adjusted OutputPath, are saved before the custom ones.
            base.ApplyChanges();

            // Captured once and used for every configuration and for the save below.
            bool isSavingPerUserFile = _propertiesControl.IsEditUserFileChecked;

            foreach (ProjectConfig activeProjectConfig in _activeProjectConfigs)
            {
                SetPerUserConfigProperty("SitecoreDeployFolder", _sitecoreDeployFolder, IsSitecoreDeployFolderPerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("SitecoreWebUrl", _sitecoreWebUrl, IsSitecoreWebUrlPerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("SitecoreAccessGuid", _sitecoreAccessGuid, IsSitecoreAccessGuidPerUser, isSavingPerUserFile, activeProjectConfig);
                // Non-string settings are written as their ToString text, e.g. True, Delete or
                // 120, which is the form BindProperties parses back.
                SetPerUserConfigProperty("InstallSitecoreConnector", InstallSitecoreConnector.ToString(), IsInstallSitecoreConnectorPerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("RecursiveDeployAction", RecursiveDeployAction.ToString(), IsRecursiveDeployActionPerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("DisableFileDeployment", DisableFileDeployment.ToString(), IsDisableFileDeploymentPerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("LightningDeployMode", LightningDeployMode.ToString(), IsLightningDeployModePerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("ConnectorTimeoutSeconds", ConnectorTimeoutSeconds.ToString(), IsConnectorTimeOutPerUser, isSavingPerUserFile, activeProjectConfig);
                SetPerUserConfigProperty("EnableContainerDeployment", EnableContainerDeployment.ToString(), IsEnableContainerDeploymentPerUser, isSavingPerUserFile, activeProjectConfig);
            }   

            if (isSavingPerUserFile)
            {
                // Lower-cased because the import lookup below compares lower-cased full paths.
                string perUserFilePath = Utils.Support.CreatePerUserFile((SitecoreProjectNode)this.ProjectMgr).ToLower();
                GetPerUserFile().Save(perUserFilePath);

                // Resave the output folder. When the user file is saved, the Project Ref Node resynchronizes
                string output = OutputPath;

                // SingleOrDefault yields null when the per-user file is not imported and throws if
                // it is imported more than once.
                var importedProject = ProjectMgr.BuildProject.Imports
                                    .Where(i => i.ImportedProject.FullPath.ToLower() == perUserFilePath)
                                    .Select(i => i.ImportedProject)
                                    .SingleOrDefault();

                // The project, its XML root and the per-user import are unloaded from the
                // collection so the reload below parses them again instead of reusing loaded
                // instances.
                ProjectMgr.BuildProject.ProjectCollection.UnloadProject(ProjectMgr.BuildProject);
                ProjectMgr.BuildProject.ProjectCollection.UnloadProject(ProjectMgr.BuildProject.Xml);
                if (importedProject != null)
                {
                    ProjectMgr.BuildProject.ProjectCollection.UnloadProject(importedProject);
                }
                // Force consolidation of build info
                ((SitecoreProjectNode)this.ProjectMgr).ReloadBuildProject();
                ProjectMgr.GetProjectProperty("InstallSitecoreConnector", true);

                // Restores the OutputPath captured before unloading.
                SetConfigProperty(BuildPropertyPageTag.OutputPath.ToString(), output);

                // Force reload 
                BindProperties();
            }
            ((SitecoreProjectNode)this.ProjectMgr).UpdateAutocopyWebProject();
            ((SitecoreProjectNode)this.ProjectMgr).ClearProjectPropertyCache();
            // Cleared only after every write and reload above has run.
            IsDirty = false;
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Routes one setting: an unchanged value is skipped; if neither saving per user nor
        /// already per user, it goes to the project configuration; if it is per user but the
        /// project file is being edited, nothing is written; otherwise it is stored in the per-user
        /// document under the configuration's property group.
        /// </summary>
        private void SetPerUserConfigProperty(string propertyName, string value, bool isPerUser, bool isSavingPerUser, ProjectConfig cfg)
        {
            // Equal text, e.g. "True" against "True", writes nothing and creates no per-user
            // element.
            if (GetConfigProperty(propertyName) == value)
            {
                return;
            }
            if (!isSavingPerUser && !isPerUser)
            {
                SetConfigProperty(propertyName, value);
                return;
            }
            if (!isSavingPerUser)
            {
                return;
            }
            var perUserFile = GetPerUserFile();

            var propertyGroup = FindActivePropertyGroup(perUserFile, cfg.ConfigName);

            // Elements must carry the MSBuild namespace or the lookup below would not match them
            // and MSBuild would not read them.
            var ns = (System.Xml.Linq.XNamespace)"http://schemas.microsoft.com/developer/msbuild/2003";
            System.Xml.Linq.XElement property = propertyGroup.Element(ns + propertyName);

            // A null or empty value removes the element rather than storing an empty one.
            if (String.IsNullOrEmpty(value))
            {
                if (property != null)
                {
                    property.Remove();
                }
                return;
            }
            if (property == null)
            {
                property = new System.Xml.Linq.XElement(ns + propertyName);
                propertyGroup.Add(property);
            }
            property.Value = value;
        }
        /// <summary>
        /// Returns the first PropertyGroup whose Condition names the configuration, appending a new
        /// one if none does; for configName Debug the condition is '$(Configuration)' == 'Debug'.
        /// </summary>
        private System.Xml.Linq.XElement FindActivePropertyGroup(System.Xml.Linq.XDocument perUserFile, string configName)
        {
            System.Xml.Linq.XNamespace ns = "http://schemas.microsoft.com/developer/msbuild/2003";
            var project = perUserFile.Element(ns + "Project");
            var activePropertyGroup =
                project
                    .Elements(ns + "PropertyGroup")
                    .Where(pg => IsSelectedCondition(pg.Attribute("Condition"), configName))
                    .FirstOrDefault();
            if (activePropertyGroup != null)
            {
                return activePropertyGroup;
            }
            activePropertyGroup = new System.Xml.Linq.XElement(ns + "PropertyGroup");
            // The surrounding spaces do not matter because IsSelectedCondition trims before
            // comparing, so a group created here is found again on the next call.
            activePropertyGroup.Add(new System.Xml.Linq.XAttribute("Condition", string.Format(" '$(Configuration)' == '{0}' ", configName)));
            project.Add(activePropertyGroup);
            return activePropertyGroup;
        }
        private bool IsSelectedCondition(System.Xml.Linq.XAttribute condition, string configName)
        {
            if (condition == null)
            {
                return false;
            }
            // The match is exact after trimming: other inner spacing or quoting is not recognized,
            // and groups without a Condition never match.
            if (condition.Value.Trim() == String.Format("'$(Configuration)' == '{0}'", configName))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads lazily and caches, so later calls return the same in-memory document with any
        /// unsaved edits.
        /// </summary>
        private System.Xml.Linq.XDocument GetPerUserFile()
        {
            if (_perUserFile == null)
            {
                string filename = Utils.Support.CreatePerUserFile((SitecoreProjectNode)this.ProjectMgr);
                _perUserFile = System.Xml.Linq.XDocument.Load(filename);
            }
            return _perUserFile;
        }
        /// <include file='doc\BuildPropertyPage.uex' path='docs/doc[@for="BuildPropertyPage.Activate"]/*' />
        public override void Activate(IntPtr parent, RECT[] pRect, int bModal)
        {
            // A fresh panel is built for each activation, sized from the first rectangle; it holds
            // the reused control and scrolls when the control is larger.
            _controlHolder = new Panel();
            _controlHolder.Location = new System.Drawing.Point(0, 0);
            _controlHolder.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left,
                pRect[0].bottom - pRect[0].top);
            _controlHolder.CreateControl();
            _controlHolder.AutoScroll = true;

            _controlHolder.Controls.Add(_propertiesControl);

            // Parents the panel's native window under the host window; CreateControl above has
            // already created the handle.
            NativeMethods.SetParent(_controlHolder.Handle, parent);
            _active = true;

            _controlHolder.Resize += new EventHandler(ControlHolder_Resize);
            // Binding happens after _active is set, so later SetObjects calls also rebind.
            UpdateObjects();
        }

        protected void UpdateObjects()
        {
            // Binds only when configurations and a project manager are both available.
            if (GetProjectConfigurations() != null && ProjectMgr != null)
            {
                new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode).Demand();
                // The IUnknown reference and the one-pointer buffer are released in finally even
                // if BindProperties throws.
                IntPtr unknown = Marshal.GetIUnknownForObject(this);
                IntPtr objsPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
                try
                {
                    Marshal.WriteIntPtr(objsPtr, unknown);
                    BindProperties();
                }
                finally
                {
                    if (objsPtr != IntPtr.Zero)
                        Marshal.FreeCoTaskMem(objsPtr);
                    if (unknown != IntPtr.Zero)
                        Marshal.Release(unknown);
                }
            }
        }
        private void ControlHolder_Resize(object sender, EventArgs e)
        {
            // Repaints the control after the panel is resized.
            _propertiesControl.Refresh();
        }
        /// <include file='doc\BuildPropertyPage.uex' path='docs/doc[@for="BuildPropertyPage.Show"]/*' />
        public override void Show(uint cmd)
        {
        }
        /// <include file='doc\BuildPropertyPage.uex' path='docs/doc[@for="BuildPropertyPage.Move"]/*' />
        public override void Move(RECT[] pRect)
        {
            // Move only resizes the panel; its location stays at the origin.
            _controlHolder.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left,
                pRect[0].bottom - pRect[0].top);
            _propertiesControl.Refresh();
        }
        /// <include file='doc\BuildPropertyPage.uex' path='docs/doc[@for="BuildPropertyPage.Deactivate"]/*' />
        public override void Deactivate()
        {
            // Cleared first so later SetObjects calls no longer rebind.
            _active = false;
            if (_controlHolder != null)
            {
                // Removed before disposing the panel, because disposing a container also disposes
                // its child controls; the next Activate adds the same instance again.
                _controlHolder.Controls.Remove(_propertiesControl);
                _controlHolder.Dispose();
                _controlHolder = null;
            }
        }
        public override void SetObjects(uint count, object[] punk)
        {

            base.SetObjects(count, punk);

            // The list is replaced only when the first object is a ProjectConfig, and then all
            // count entries are cast; other selections keep the previous list.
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
                UpdateObjects();
            }
        }
        public override void GetPageInfo(PROPPAGEINFO[] arrInfo)
        {
            PROPPAGEINFO info = new PROPPAGEINFO();
            // cb carries the marshalled size of the structure; only the first array slot is
            // filled, with the page Name as its title.
            info.cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
            info.dwHelpContext = 0;
            info.pszDocString = null;
            info.pszHelpFile = null;
            info.pszTitle = this.Name;
            arrInfo[0] = info;
        }
    }
}
