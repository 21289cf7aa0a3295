// Stand-in for the MPF project system (MPFProj): project configurations (Debug/Release) over the project's MSBuild conditions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;

namespace Microsoft.VisualStudio.Project
{
    [ComVisible(true)]
    public class ProjectConfig : IVsCfg, IVsProjectCfg
    {
        private readonly ProjectNode project;
        private readonly string configName;

        public ProjectConfig(ProjectNode project, string configuration)
        {
            this.project = project;
            this.configName = configuration;
        }

        public ProjectNode ProjectMgr { get { return this.project; } }

        public string ConfigName { get { return this.configName; } }

        public virtual string GetConfigurationProperty(string propertyName, bool resetCache)
        {
            MSBuild.Project build = this.project.BuildProject;
            Dictionary<string, string> globals = new Dictionary<string, string>(build.GlobalProperties);
            globals[ProjectFileConstants.Configuration] = this.configName;
            MSBuild.Project evaluated = new MSBuild.Project(build.Xml, globals, build.ToolsVersion, new MSBuild.ProjectCollection());
            MSBuild.ProjectProperty property = evaluated.GetProperty(propertyName);
            string value = property == null ? null : property.EvaluatedValue;
            evaluated.ProjectCollection.UnloadAllProjects();
            return value;
        }

        public virtual void SetConfigurationProperty(string propertyName, string propertyValue)
        {
            string condition = String.Format(" '$(Configuration)' == '{0}' ", this.configName);
            Microsoft.Build.Construction.ProjectPropertyGroupElement group = this.project.BuildProject.Xml.PropertyGroups.FirstOrDefault(g => String.Compare(g.Condition.Trim(), condition.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                ?? this.project.BuildProject.Xml.PropertyGroups.FirstOrDefault(g => g.Condition.IndexOf("'" + this.configName + "|", StringComparison.OrdinalIgnoreCase) >= 0 || g.Condition.IndexOf("'" + this.configName + "'", StringComparison.OrdinalIgnoreCase) >= 0);
            if (group == null)
            {
                group = this.project.BuildProject.Xml.AddPropertyGroup();
                group.Condition = condition;
            }
            group.SetProperty(propertyName, propertyValue);
            this.project.BuildProject.ReevaluateIfNecessary();
            this.project.SetProjectFileDirty(true);
        }

        /// <summary>The items of the given type as the project evaluates for this configuration.</summary>
        public IEnumerable<MSBuild.ProjectItem> ProjectItems(string itemType)
        {
            MSBuild.Project build = this.project.BuildProject;
            Dictionary<string, string> globals = new Dictionary<string, string>(build.GlobalProperties);
            globals[ProjectFileConstants.Configuration] = this.configName;
            MSBuild.Project evaluated = new MSBuild.Project(build.Xml, globals, build.ToolsVersion, new MSBuild.ProjectCollection());
            return evaluated.GetItems(itemType).ToList();
        }

        public void PrepareBuild(bool clean)
        {
            this.project.SetConfiguration(this.configName);
        }

        #region IVsCfg / IVsProjectCfg
        public virtual int get_DisplayName(out string name)
        {
            name = this.configName;
            return VSConstants.S_OK;
        }

        public virtual int get_IsDebugOnly(out int fDebug)
        {
            fDebug = 0;
            return VSConstants.S_OK;
        }

        public virtual int get_IsReleaseOnly(out int fRelease)
        {
            fRelease = 0;
            return VSConstants.S_OK;
        }

        public virtual int EnumOutputs(out IVsEnumOutputs eo)
        {
            eo = null;
            return VSConstants.E_NOTIMPL;
        }

        public virtual int get_BuildableProjectCfg(out IVsBuildableProjectCfg pb)
        {
            pb = null;
            return VSConstants.E_NOTIMPL;
        }

        public virtual int get_CanonicalName(out string name)
        {
            return this.get_DisplayName(out name);
        }

        public virtual int get_IsPackaged(out int pkgd)
        {
            pkgd = 0;
            return VSConstants.S_OK;
        }

        public virtual int get_IsSpecifyingOutputSupported(out int f)
        {
            f = 1;
            return VSConstants.S_OK;
        }

        public virtual int get_Platform(out Guid platform)
        {
            platform = Guid.Empty;
            return VSConstants.E_NOTIMPL;
        }

        public virtual int get_ProjectCfgProvider(out IVsProjectCfgProvider p)
        {
            p = this.project.ConfigProvider;
            return VSConstants.S_OK;
        }

        public virtual int get_RootURL(out string root)
        {
            root = null;
            return VSConstants.S_OK;
        }

        public virtual int get_TargetCodePage(out uint target)
        {
            target = (uint)System.Text.Encoding.Default.CodePage;
            return VSConstants.S_OK;
        }

        public virtual int get_UpdateSequenceNumber(Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER[] li)
        {
            li[0] = new Microsoft.VisualStudio.OLE.Interop.ULARGE_INTEGER();
            li[0].QuadPart = 0;
            return VSConstants.S_OK;
        }

        public virtual int OpenOutput(string name, out IVsOutput output)
        {
            output = null;
            return VSConstants.E_NOTIMPL;
        }

        public virtual int get_CfgType(ref Guid iidCfg, out IntPtr ppCfg)
        {
            ppCfg = IntPtr.Zero;
            if (iidCfg == typeof(IVsCfg).GUID || iidCfg == typeof(IVsProjectCfg).GUID)
            {
                ppCfg = Marshal.GetComInterfaceForObject(this, typeof(IVsProjectCfg));
                return VSConstants.S_OK;
            }
            return VSConstants.E_NOINTERFACE;
        }
        #endregion
    }

    [ComVisible(true)]
    public class ConfigProvider : IVsCfgProvider2, IVsProjectCfgProvider
    {
        private readonly ProjectNode project;
        private readonly Dictionary<string, ProjectConfig> configurationsList = new Dictionary<string, ProjectConfig>(StringComparer.OrdinalIgnoreCase);

        public ConfigProvider(ProjectNode manager)
        {
            this.project = manager;
        }

        protected ProjectNode ProjectMgr { get { return this.project; } }

        protected virtual ProjectConfig CreateProjectConfiguration(string configName)
        {
            return new ProjectConfig(this.project, configName);
        }

        public ProjectConfig GetProjectConfiguration(string configName)
        {
            ProjectConfig config;
            if (!this.configurationsList.TryGetValue(configName, out config))
            {
                config = this.CreateProjectConfiguration(configName);
                this.configurationsList.Add(configName, config);
            }
            return config;
        }

        /// <summary>Configuration names found in the conditions of the project file.</summary>
        public string[] GetCfgNames()
        {
            List<string> names = new List<string>();
            foreach (Microsoft.Build.Construction.ProjectPropertyGroupElement group in this.project.BuildProject.Xml.PropertyGroups)
            {
                string name = ParseConfigName(group.Condition);
                if (!String.IsNullOrEmpty(name) && !names.Contains(name, StringComparer.OrdinalIgnoreCase))
                    names.Add(name);
            }
            return names.ToArray();
        }

        private static string ParseConfigName(string condition)
        {
            if (String.IsNullOrEmpty(condition) || condition.IndexOf("$(Configuration)", StringComparison.OrdinalIgnoreCase) < 0)
                return null;
            int eq = condition.IndexOf("==", StringComparison.Ordinal);
            if (eq < 0)
                return null;
            string right = condition.Substring(eq + 2).Trim().Trim('\'');
            int bar = right.IndexOf('|');
            return (bar >= 0 ? right.Substring(0, bar) : right).Trim();
        }

        #region IVsCfgProvider2
        public virtual int GetCfgNames(uint celt, string[] names, uint[] actual)
        {
            string[] all = this.GetCfgNames();
            if (names != null)
            {
                for (int i = 0; i < celt && i < all.Length; i++)
                    names[i] = all[i];
            }
            if (actual != null && actual.Length > 0)
                actual[0] = (uint)all.Length;
            return VSConstants.S_OK;
        }

        public virtual int GetPlatformNames(uint celt, string[] names, uint[] actual)
        {
            if (names != null && celt > 0)
                names[0] = "Any CPU";
            if (actual != null && actual.Length > 0)
                actual[0] = 1;
            return VSConstants.S_OK;
        }

        public virtual int GetSupportedPlatformNames(uint celt, string[] names, uint[] actual)
        {
            return this.GetPlatformNames(celt, names, actual);
        }

        public virtual int GetCfgOfName(string name, string platName, out IVsCfg cfg)
        {
            cfg = this.GetProjectConfiguration(name);
            return VSConstants.S_OK;
        }

        public virtual int GetCfgs(uint celt, IVsCfg[] a, uint[] actual, uint[] flags)
        {
            string[] all = this.GetCfgNames();
            if (a != null)
            {
                for (int i = 0; i < celt && i < all.Length; i++)
                    a[i] = this.GetProjectConfiguration(all[i]);
            }
            if (actual != null && actual.Length > 0)
                actual[0] = (uint)all.Length;
            return VSConstants.S_OK;
        }

        public virtual int GetCfgProviderProperty(int propid, out object var)
        {
            var = false;
            return VSConstants.S_OK;
        }

        public virtual int AddCfgsOfCfgName(string name, string cloneName, int fPrivate)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int DeleteCfgsOfCfgName(string name)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int RenameCfgsOfCfgName(string old, string newname)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int AddCfgsOfPlatformName(string platformName, string clonePlatformName)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int DeleteCfgsOfPlatformName(string platName)
        {
            return VSConstants.E_NOTIMPL;
        }

        public virtual int AdviseCfgProviderEvents(IVsCfgProviderEvents sink, out uint cookie)
        {
            cookie = 0;
            return VSConstants.S_OK;
        }

        public virtual int UnadviseCfgProviderEvents(uint cookie)
        {
            return VSConstants.S_OK;
        }

        public virtual int get_UsesIndependentConfigurations(out int pf)
        {
            pf = 1;
            return VSConstants.S_OK;
        }

        public virtual int OpenProjectCfg(string projectCfgCanonicalName, out IVsProjectCfg projectCfg)
        {
            projectCfg = this.GetProjectConfiguration(projectCfgCanonicalName.Split('|')[0]);
            return VSConstants.S_OK;
        }
        #endregion
    }
}
