// Stand-in for the MPF project system (MPFProj): the base of project property pages (IPropertyPage over the project's MSBuild properties).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public abstract class SettingsPage : LocalizableProperties, IPropertyPage, IDisposable
    {
        private Panel panel;
        private bool active;
        private bool dirty;
        private IPropertyPageSite site;
        private ProjectNode project;
        private ProjectConfig[] projectConfigs;
        private PropertyGrid grid;
        private string name;
        private bool disposed;

        [Browsable(false)]
        [AutomationBrowsable(false)]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [Browsable(false)]
        [AutomationBrowsable(false)]
        public ProjectNode ProjectMgr { get { return this.project; } }

        [Browsable(false)]
        [AutomationBrowsable(false)]
        public bool IsDirty
        {
            get { return this.dirty; }
            set
            {
                if (this.dirty != value)
                {
                    this.dirty = value;
                    if (this.site != null)
                        this.site.OnStatusChange((uint)(this.dirty ? PropPageStatus.Dirty : PropPageStatus.Clean));
                }
            }
        }

        /// <summary>When set, ApplyChanges leaves the project file unsaved.</summary>
        [Browsable(false)]
        [AutomationBrowsable(false)]
        public bool SkipAutoSave { get; set; }

        /// <summary>True when the page's values go to the per-user project file (.user).</summary>
        protected virtual bool EditingPerUserFile { get { return false; } }

        protected abstract void BindProperties();

        protected abstract int ApplyChanges();

        public virtual string GetClassName()
        {
            return this.GetType().FullName;
        }

        protected internal ProjectConfig[] GetProjectConfigurations()
        {
            return this.projectConfigs;
        }

        private MSBuild.Project GetEditedProject()
        {
            if (!this.EditingPerUserFile)
                return this.project.BuildProject;
            string userFile = this.project.BuildProject.FullPath + ".user";
            MSBuild.ProjectCollection collection = this.project.BuildProject.ProjectCollection;
            MSBuild.Project loaded = collection.GetLoadedProjects(userFile).FirstOrDefault();
            if (loaded != null)
                return loaded;
            if (System.IO.File.Exists(userFile))
                return collection.LoadProject(userFile);
            MSBuild.Project created = new MSBuild.Project(collection);
            created.FullPath = userFile;
            return created;
        }

        /// <summary>Reads a property of the project as evaluated for the first selected configuration.</summary>
        public string GetConfigProperty(string propertyName)
        {
            if (this.project == null)
                return String.Empty;
            if (this.projectConfigs != null && this.projectConfigs.Length > 0)
            {
                string value = this.projectConfigs[0].GetConfigurationProperty(propertyName, true);
                return value ?? String.Empty;
            }
            return this.project.GetProjectProperty(propertyName, true) ?? String.Empty;
        }

        /// <summary>Writes a property to each selected configuration (to the .user file for per-user pages).</summary>
        public void SetConfigProperty(string name, string value)
        {
            if (this.project == null)
                return;
            if (value == null)
                value = String.Empty;
            if (this.projectConfigs == null || this.projectConfigs.Length == 0)
            {
                this.SetProperty(name, value);
                return;
            }
            if (!this.project.QueryEditProjectFile(false))
                throw Marshal.GetExceptionForHR(VSConstants.OLE_E_PROMPTSAVECANCELLED);
            if (this.EditingPerUserFile)
            {
                MSBuild.Project userProject = this.GetEditedProject();
                foreach (ProjectConfig config in this.projectConfigs)
                    SetConditionalProperty(userProject, config.ConfigName, name, value);
                userProject.Save();
            }
            else
            {
                foreach (ProjectConfig config in this.projectConfigs)
                    config.SetConfigurationProperty(name, value);
            }
            this.project.SetProjectFileDirty(true);
        }

        private static void SetConditionalProperty(MSBuild.Project project, string configName, string name, string value)
        {
            string condition = String.Format(" '$(Configuration)' == '{0}' ", configName);
            Microsoft.Build.Construction.ProjectPropertyGroupElement group = project.Xml.PropertyGroups.FirstOrDefault(g => String.Compare(g.Condition.Trim(), condition.Trim(), StringComparison.OrdinalIgnoreCase) == 0);
            if (group == null)
            {
                group = project.Xml.AddPropertyGroup();
                group.Condition = condition;
            }
            group.SetProperty(name, value);
            project.ReevaluateIfNecessary();
        }

        /// <summary>Reads a configuration-independent property.</summary>
        public string GetProperty(string propertyName)
        {
            if (this.project == null)
                return String.Empty;
            return this.project.GetProjectProperty(propertyName, true) ?? String.Empty;
        }

        /// <summary>Writes a configuration-independent property.</summary>
        public void SetProperty(string name, string value)
        {
            if (this.project == null)
                return;
            this.project.SetProjectProperty(name, value);
        }

        /// <summary>Reads the page's values from the project again (after the project files changed on disk).</summary>
        public void RebindProperties()
        {
            if (this.project != null && this.projectConfigs != null)
                this.BindProperties();
        }

        /// <summary>The project's property as evaluated, or null when the project does not set it.</summary>
        public MSBuild.ProjectProperty GetBuildProperty(string propertyName)
        {
            return this.project == null ? null : this.project.BuildProject.GetProperty(propertyName);
        }

        /// <summary>The configuration the page edits (the first selected one).</summary>
        public string GetActiveConfig()
        {
            return this.projectConfigs != null && this.projectConfigs.Length > 0 ? this.projectConfigs[0].ConfigName : null;
        }

        /// <summary>True when the property's value comes from an imported file rather than from the project file itself.</summary>
        protected bool IsPropertyImported(string propertyName)
        {
            if (this.project == null || this.project.BuildProject == null)
                return false;
            MSBuild.ProjectProperty property = this.project.BuildProject.GetProperty(propertyName);
            return property != null && property.IsImported;
        }

        #region IPropertyPage
        public virtual void Activate(IntPtr parent, RECT[] pRect, int bModal)
        {
            if (this.panel == null)
            {
                this.panel = new Panel();
                this.panel.Size = new System.Drawing.Size(pRect[0].right - pRect[0].left, pRect[0].bottom - pRect[0].top);
                this.panel.Text = this.name;
                this.panel.Visible = false;
                this.panel.CreateControl();
                NativeMethods.SetParent(this.panel.Handle, parent);
            }
            if (this.grid == null && this.project != null)
            {
                this.grid = new PropertyGrid();
                this.grid.Size = this.panel.Size;
                this.grid.Dock = DockStyle.Fill;
                this.panel.Controls.Add(this.grid);
                this.grid.SelectedObject = this;
            }
            this.active = true;
            this.UpdateObjects();
        }

        public virtual int Apply()
        {
            if (this.IsDirty)
                return this.ApplyChanges();
            return VSConstants.S_OK;
        }

        public virtual void Deactivate()
        {
            if (this.panel != null)
            {
                this.panel.Dispose();
                this.panel = null;
            }
            this.active = false;
        }

        public virtual void GetPageInfo(PROPPAGEINFO[] arrInfo)
        {
            PROPPAGEINFO info = new PROPPAGEINFO();
            info.cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
            info.dwHelpContext = 0;
            info.pszDocString = null;
            info.pszHelpFile = null;
            info.pszTitle = this.name;
            info.SIZE.cx = 550;
            info.SIZE.cy = 300;
            arrInfo[0] = info;
        }

        public virtual void Help(string helpDir)
        {
        }

        public virtual int IsPageDirty()
        {
            return this.IsDirty ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public virtual void Move(RECT[] arrRect)
        {
            RECT r = arrRect[0];
            this.panel.Location = new System.Drawing.Point(r.left, r.top);
            this.panel.Size = new System.Drawing.Size(r.right - r.left, r.bottom - r.top);
        }

        public virtual void SetObjects(uint count, object[] punk)
        {
            if (count > 0)
            {
                if (punk[0] is ProjectConfig)
                {
                    List<ProjectConfig> configs = new List<ProjectConfig>();
                    for (int i = 0; i < count; i++)
                    {
                        ProjectConfig config = (ProjectConfig)punk[i];
                        if (this.project == null)
                            this.project = config.ProjectMgr;
                        configs.Add(config);
                    }
                    this.projectConfigs = configs.ToArray();
                }
                else if (punk[0] is NodeProperties)
                {
                    if (this.project == null)
                        this.project = (punk[0] as NodeProperties).Node.ProjectMgr;
                    List<ProjectConfig> configs = new List<ProjectConfig>();
                    foreach (string configName in this.project.ConfigProvider.GetCfgNames())
                        configs.Add(this.project.ConfigProvider.GetProjectConfiguration(configName));
                    this.projectConfigs = configs.ToArray();
                }
            }
            else
            {
                this.project = null;
            }
            if (this.active && this.project != null)
                this.UpdateObjects();
        }

        public virtual void SetPageSite(IPropertyPageSite theSite)
        {
            this.site = theSite;
        }

        public virtual void Show(uint cmd)
        {
            if (this.panel != null)
            {
                this.panel.Visible = true;
                this.panel.Show();
            }
        }

        public virtual int TranslateAccelerator(MSG[] arrMsg)
        {
            return VSConstants.S_FALSE;
        }
        #endregion

        private void UpdateObjects()
        {
            if (this.projectConfigs != null && this.project != null)
            {
                this.BindProperties();
                if (this.grid != null)
                    this.grid.SelectedObject = this;
            }
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.disposed = true;
                if (this.panel != null)
                    this.panel.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }

    [Flags]
    public enum PropPageStatus
    {
        Dirty = 0x1,
        Validate = 0x2,
        Clean = 0x4
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class AutomationBrowsableAttribute : Attribute
    {
        public AutomationBrowsableAttribute(bool browsable)
        {
            this.Browsable = browsable;
        }

        public bool Browsable { get; private set; }
    }
}
