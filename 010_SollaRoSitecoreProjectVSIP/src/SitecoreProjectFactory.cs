/*
 * Builds Sitecore project nodes for Visual Studio and, after each call to the base factory's
 * CreateProject, records the project's folder in a most-recent-first list under a current-user
 * registry key. Before delegating, solution-dependent global properties are set on the build
 * engine when a saved solution is open. The folder list is loaded, reordered and rewritten under a
 * per-instance lock.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SollaRo.SitecoreProject.VSIP
{
	/// <summary>
	/// This is the project factory for the Sitecore project
	/// </summary>
	[Guid("CAA73BB0-EF22-4d79-A57E-DF67B3BA9C80")]
	public class SitecoreProjectFactory : ProjectFactory
	{
		const string PROJECT_FOLDER_LOCATIONS = @"Software\SollaRo\TDS";
		const string PROJECT_FOLDER_LOCATION_VALUE = "ProjectFolderLocation_{0}";
		private object _fileLoationLock = new object();

		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="SitecoreProjectFactory"/> class.
		/// </summary>
		/// <param name="package">The package.</param>
		public SitecoreProjectFactory(SitecoreProjectPackage package)
			: base(package)
		{
			DynamicLoader dynamicLoader = new DynamicLoader();
		}

	   /// <summary>
		/// Create an instance of a Sitecore Project.
		/// </summary>
		/// <returns>SitecoreProjectNode</returns>
		protected override ProjectNode CreateProject()
		{
			SitecoreProjectNode result = new SitecoreProjectNode(Package as SitecoreProjectPackage);
			// The node is sited with the package's OLE service provider before
			// InitFileChangeListener is called.
			result.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)Package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
			result.InitFileChangeListener();
			return result;
		}

		protected override void CreateProject(string fileName, string location, string name, uint flags,
											  ref Guid projectGuid, out IntPtr project, out int canceled)
		{
			EnvDTE80.DTE2 dte = Utils.ExtensibilitySupport.GetDTE2();

			// The properties are set only when a solution with a saved path exists. For
			// C:\src\My.sln, InternalSolutionDir is C:\src and SolutionDir is C:\src\ with a
			// trailing backslash.
			if (dte != null && dte.Solution != null && !String.IsNullOrEmpty(dte.Solution.FullName))
			{
				BuildEngine.SetGlobalProperty("InternalSolutionDir", Path.GetDirectoryName(dte.Solution.FullName));
				BuildEngine.SetGlobalProperty("SolutionDir", Path.GetDirectoryName(dte.Solution.FullName) + @"\");
				BuildEngine.SetGlobalProperty("PreferredUILang", System.Globalization.CultureInfo.CurrentUICulture.Name);
				System.Diagnostics.FileVersionInfo version = Utils.Support.GetFileVersionInfo();
				BuildEngine.SetGlobalProperty("TDSIDEVersion", String.Format("{0}.{1}.{2}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart));
			}

			// If the base call throws, the folder is not recorded.
			base.CreateProject(fileName, location, name, flags, ref projectGuid, out project, out canceled);

			// Update our saved list of project locations
			this.UpdateProjectFolderLocations(fileName);
		}

		private void UpdateProjectFolderLocations(string fileName)
		{
			lock (_fileLoationLock)
			{
				List<string> projectFolderLocations = this.LoadProjectFolderLocations();
				// Lowercasing makes folders that differ only in case match, e.g. C:\Proj\A.scproj
				// gives c:\proj. An existing entry is moved to the front rather than duplicated.
				string projectFolder = Path.GetDirectoryName(fileName).ToLower();
				if (projectFolderLocations.Contains(projectFolder))
					projectFolderLocations.Remove(projectFolder);
				projectFolderLocations.Insert(0, projectFolder);
				this.SaveProjectFolderLocations(projectFolderLocations);
			}
		}

		private void SaveProjectFolderLocations(List<string> projectFolderLocations)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PROJECT_FOLDER_LOCATIONS))
			{
				var counter = 0;
				foreach (string item in projectFolderLocations)
				{
					key.SetValue(String.Format(PROJECT_FOLDER_LOCATION_VALUE, counter++), item);
					// At most 150 entries are written, so older folders beyond that are dropped
					// from what is saved.
					if (counter == 150) return;
				}
			}
		}

		private List<string> LoadProjectFolderLocations()
		{
			// CreateSubKey opens the key or creates it, so a first run yields an empty list.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PROJECT_FOLDER_LOCATIONS))
			{
				List<string> result = new List<string>();
				var counter = 0;
				string value;
				// Reads indexed values from 0 upward and stops at the first missing or non-string
				// value.
				while ((value = key.GetValue(String.Format(PROJECT_FOLDER_LOCATION_VALUE, counter++), null) as string) != null)
					result.Add(value);
				return result;
			}
		}
	}
}
