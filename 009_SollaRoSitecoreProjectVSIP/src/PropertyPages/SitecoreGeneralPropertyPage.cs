/*
 * General property page for the source web project, its physical and virtual paths, the database
 * name and the excluded assemblies. BindProperties reads them from project properties and items
 * into fields, which the SitecoreGeneralProperties control edits through the public properties.
 * ApplyChanges writes them back. Setting SourceWebProject recomputes both paths and replaces the
 * project's build dependencies with one on the chosen web project. An unset database counts as
 * "master", both when loading and when ApplyChanges compares the old value with the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
	[Guid("3D79CEE1-7CAB-4420-AE65-82BC12DDAB1C")]
	[ComVisible(true)]
    public class SitecoreGeneralPropertyPage : TDSPropertyPageBase
    {
		/// <summary>
		/// Holds a project GUID, then "|", then further text; UpdateSourceWebProperties reads only
		/// the part before "|".
		/// </summary>
		private string _sourceWebProject;

       #region Properties

        /// <summary>
        /// The Source Web project.
        /// </summary>
        [Description("")]
        [DisplayName("SourceWebProject")]
        [Category("General")]
        public string SourceWebProject
		{
			get { return _sourceWebProject; }
			set
			{
				// Set before UpdateSourceWebProperties runs, because that method reads this field.
				_sourceWebProject = value;
				UpdateSourceWebProperties();
				IsDirty = true;
			}
		}

        /// <summary>
        /// The physical path of the source web project.
        /// </summary>
        private string _sourceWebPhysicalPath;
        [Category("General")]
        [DisplayName("SourceWebPhysicalPath")]
        [Description("")]
        public string SourceWebPhysicalPath
		{
			// No setter; the value changes only in BindProperties or UpdateSourceWebProperties.
			get { return _sourceWebPhysicalPath; }
		}

        /// <summary>
        /// The virtual path of the source web project.
        /// </summary>
        private string _sourceWebVirtualPath;
        [Category("General")]
        [DisplayName("SourceWebVirtualPath")]
        [Description("The output file holding assembly metadata.")]
        public string SourceWebVirtualPath {
            get {return _sourceWebVirtualPath;}
            }

        /// <summary>
        /// The database this tds project communicates with.
        /// </summary>
        private string _sitecoreDatabase;
        [DisplayName("SitecoreDatabase")]
        [Description("The database this tds project communicates with.")]
        [Category("General")]
        public string SitecoreDatabase
        {
            get { return _sitecoreDatabase; }
            set
            {
                _sitecoreDatabase = value;
				IsDirty = true;
		}
		}


        /// <summary>
        /// Kept unescaped for editing; the project stores them with * and ? escaped.
        /// </summary>
        private List<string> _excludedAssemblies;
        [Category("General")]
        [DisplayName("ExcludedAssemblies")]
        [Description("Assemblies that will be excluded from the code deployment.")]
        public List<string> ExcludedAssemblies
		{
			get { return _excludedAssemblies; }
			set
			{
				IsDirty = true;
				_excludedAssemblies = value;
			}
		}

    
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="SitecoreGeneralPropertyPage"/> class.
        /// </summary>
        
        public SitecoreGeneralPropertyPage()
        {
            this._propertiesControl = new SitecoreGeneralProperties(this);
            Name = "General";
		}

        /// <summary>
        /// Loads project properties into the property window.
        /// </summary>
        protected override void BindProperties()
		{
			try
			{
				// Any SystemException while reading becomes an ApplicationException that blames
				// the current configuration; the original exception is not kept as its inner
				// exception.
				_sourceWebVirtualPath = ProjectMgr.GetProjectProperty("SourceWebVirtualPath", true);
				_sourceWebProject = ProjectMgr.GetProjectProperty("SourceWebProject", true);
				_sourceWebPhysicalPath = ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);
				_sitecoreDatabase = ProjectMgr.GetProjectProperty("SitecoreDatabase", true);
				if (string.IsNullOrEmpty(_sitecoreDatabase))
				{
					_sitecoreDatabase = "master";
				}
				// Unescapes the stored items for display, so "Foo.%2a.dll" becomes "Foo.*.dll";
				// ApplyChanges escapes them again.
				_excludedAssemblies = (from ea in ProjectMgr.BuildProject.GetEvaluatedItemsByName("ExcludedAssemblies").ToArray()
				                       select ea.Include.Replace("%2a", "*").Replace("%3f", "?")).ToList();
				((SitecoreGeneralProperties) _propertiesControl).ReloadProperties();
			}
			catch (SystemException)
			{
				throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
			}
		}

		/// <summary>
        /// Applies changes to the configuration
        /// </summary>
        protected override int ApplyChanges()
		{
			var currentSitecoreDatabase = ProjectMgr.GetProjectProperty("SitecoreDatabase", true);
			if (String.IsNullOrEmpty(currentSitecoreDatabase))
			{
				currentSitecoreDatabase = "master";
			}

			// The warning appears only when the database really changed and the project already
			// has child nodes.
			if (_sitecoreDatabase != currentSitecoreDatabase && ProjectMgr.FirstChild != null)
			{
				Support.ShowMessage(
					String.Format(Resources.ChangeSitecoreDatabase),
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}


			ProjectMgr.SetProjectProperty("SourceWebVirtualPath", _sourceWebVirtualPath);
			ProjectMgr.SetProjectProperty("SourceWebProject", _sourceWebProject);
			ProjectMgr.SetProjectProperty("SourceWebPhysicalPath", _sourceWebPhysicalPath);
			ProjectMgr.SetProjectProperty("SitecoreDatabase", _sitecoreDatabase);

			// Every ExcludedAssemblies item is removed and the whole list is written again,
			// escaped so MSBuild keeps wildcards as text instead of expanding them.
			ProjectMgr.BuildProject.RemoveItemsByName("ExcludedAssemblies");
			foreach (var excludedAssembly in _excludedAssemblies)
			{
				ProjectMgr.BuildProject.AddNewItem("ExcludedAssemblies", excludedAssembly.Replace("*", "%2a").Replace("?", "%3f"));
			}

			IsDirty = false;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Derives both paths from the chosen web project. Example: project folder C:\Sln\Tds and
		/// web FullPath C:\Sln\Web give the relative URI "../Web/", which becomes "..\Web\" and
		/// then "..\Web". The virtual path is "/" plus the web project's file name, such as
		/// "/Web.csproj".
		/// </summary>
		private void UpdateSourceWebProperties()
		{
			if (!String.IsNullOrEmpty(_sourceWebProject))
			{
				var vs = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
				if (vs != null)
				{
					var split = _sourceWebProject.IndexOf("|");
					// A value without "|" leaves paths and dependencies untouched.
					if (split != -1)
					{
						var projectGuid = new Guid(_sourceWebProject.Substring(0, split));
						IVsHierarchy webProjectHierarchy = null;
						// A malformed GUID prefix throws while being parsed, and a GUID the
						// solution does not know throws here.
						ErrorHandler.ThrowOnFailure(vs.GetProjectOfGuid(ref projectGuid, out webProjectHierarchy));
						object extProjObject = null;
						webProjectHierarchy.GetProperty((uint) VSConstants.VSITEMID.Root,
						                                (int) __VSHPROPID.VSHPROPID_ExtObject, out extProjObject);
						var webProject = extProjObject as Project;
						if (webProject != null)
						{
							var fullPath = webProject.Properties.Item("FullPath").Value as string;
							if (fullPath != null)
							{
								_sourceWebVirtualPath = string.Format("/{0}", Path.GetFileName(webProject.FileName));

								var projectPath = ProjectMgr.ProjectFolder;
								// Both paths need a trailing backslash so MakeRelativeUri treats
								// them as folders; without it the last segment is taken as a file
								// name and the result is off by one level.
								if (!projectPath.EndsWith(@"\"))
								{
									projectPath = string.Format(@"{0}\", projectPath);
								}
								if (!fullPath.EndsWith(@"\"))
								{
									fullPath = string.Format(@"{0}\", fullPath);
								}

								var projectUri = new Uri(string.Format("file://{0}", projectPath));
								var fullUri = new Uri(string.Format("file://{0}", fullPath));
								var relativeUri = projectUri.MakeRelativeUri(fullUri);
								_sourceWebPhysicalPath = relativeUri.OriginalString.Replace("/", @"\");
								if (_sourceWebPhysicalPath.EndsWith(@"\"))
								{
									_sourceWebPhysicalPath = _sourceWebPhysicalPath.Substring(0,
									                                                          _sourceWebPhysicalPath.Length -
									                                                          1);
								}
							}

							// Runs even when FullPath was unavailable, leaving the chosen web
							// project as the only build dependency.
							RemoveExistingDependancies();
							var webBuildDependency = new BuildDependency(ProjectMgr, projectGuid);
							ProjectMgr.AddBuildDependency(webBuildDependency);

							//Calculate complete dependency list for the project.
							var solutionBuildManager =
								Package.GetGlobalService(typeof (SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
							solutionBuildManager.CalculateProjectDependencies();
						}
					}
				}
			}
            else
            {
                // An empty selection clears both paths and all build dependencies.
                _sourceWebPhysicalPath = "";
                _sourceWebVirtualPath = "";
                RemoveExistingDependancies();
            }
        }

        /// <summary>
        /// Gathers every build dependency before removing any, so the enumerator is never used on a
        /// changing list. Next fetches one dependency at a time and the loop ends as soon as it
        /// returns anything other than S_OK.
        /// </summary>
        private void RemoveExistingDependancies()
        {
            var dependenciesToRemove = new List<IVsBuildDependency>();
            IVsEnumDependencies dependencyEnum;
            ErrorHandler.ThrowOnFailure(ProjectMgr.EnumDependencies(out dependencyEnum));
            var dependency = new IVsDependency[1];
            uint fetched;
            while (dependencyEnum.Next(1, dependency, out fetched) == VSConstants.S_OK)
            {
                if (fetched == 1)
                {
                    var buildDependency = dependency[0] as IVsBuildDependency;
                    if (buildDependency != null)
                    {
                        dependenciesToRemove.Add(buildDependency);
                    }
                }
            }

            foreach (var dependancy in dependenciesToRemove)
            {
                ProjectMgr.RemoveBuildDependency(dependancy);
            }
        }
    }
}
