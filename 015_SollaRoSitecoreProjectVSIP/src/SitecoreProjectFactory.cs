/*
 * Creates the custom project node inside the IDE and records where each created project lives.
 * Before the base factory creates a project, build engine global properties are set from the open
 * solution, the current UI culture and the tool's file version. After creation, the project's
 * folder goes to the front of a per-user list in the registry. UpdateProjectFolderLocations reads
 * that list, reorders it and writes it back under a lock, so the load and save for one update
 * happen as one step.
 */
namespace SollaRo.SitecoreProject.VSIP
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Runtime.InteropServices;

	using EnvDTE80;

	using SollaRo.SitecoreProject.VSIP.Utils;

	using Microsoft.Build.Execution;
	using Microsoft.Win32;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Project;

	/// <summary>
	/// The project factory
	/// </summary>
	[Guid("CAA73BB0-EF22-4d79-A57E-DF67B3BA9C80")]
	public class SitecoreProjectFactory : ProjectFactory
	{
		/// <summary>
		/// Registry key for the project folder locations
		/// </summary>
		private const string PROJECT_FOLDER_LOCATIONS = @"Software\SollaRo\TDS";

		/// <summary>
		/// Registry project folder value
		/// </summary>
		private const string PROJECT_FOLDER_LOCATION_VALUE = "ProjectFolderLocation_{0}";

		/// <summary>
		/// File location lock
		/// </summary>
		private object _fileLoationLock = new object();

		/// <summary>
		/// Initializes a new instance of the <see href="SitecoreProjectFactory" /> class.
		/// </summary>
		/// <param name="package">The package.</param>
		public SitecoreProjectFactory(SitecoreProjectPackage package)
			: base(package)
		{
			new DynamicLoader();
		}

		/// <summary>
		/// Creates the project.
		/// </summary>
		protected override ProjectNode CreateProject()
		{
			SitecoreProjectNode project = new SitecoreProjectNode(Package as SitecoreProjectPackage);
			// The node is sited with the package's OLE service provider before its file change
			// listener is started.
			project.SetSite((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)((System.IServiceProvider)this.Package).GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)));
			project.InitFileChangeListener();

			return project;
		}

		/// <summary>
		/// Creates the project.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="location">The location.</param>
		/// <param name="name">The name.</param>
		/// <param name="flags">The flags.</param>
		/// <param name="projectGuid">The project GUID.</param>
		/// <param name="project">The project.</param>
		/// <param name="canceled">The canceled.</param>
		protected override void CreateProject(string fileName, string location, string name, uint flags, ref Guid projectGuid, out IntPtr project, out int canceled)
		{
			DTE2 dte = ExtensibilitySupport.GetDTE2();
			// A project created with no saved solution open gets none of these global properties.
			if ((dte != null) && (dte.Solution != null) && !String.IsNullOrEmpty(dte.Solution.FullName))
			{
				// we only want to do this when we have a solution open.
				var solutionDir = Path.GetDirectoryName(dte.Solution.FullName);
				
				BuildEngine.SetGlobalProperty("InternalSolutionDir", solutionDir);
				// For a solution at C:\Src\App.sln, InternalSolutionDir is C:\Src and SolutionDir
				// is C:\Src\ with the trailing separator.
				BuildEngine.SetGlobalProperty("SolutionDir", solutionDir + Path.DirectorySeparatorChar);
				BuildEngine.SetGlobalProperty("PreferredUILang", CultureInfo.CurrentUICulture.Name);

				var version = Support.GetFileVersionInfo();
				BuildEngine.SetGlobalProperty("TDSIDEVersion", String.Format("{0}.{1}.{2}", version.FileMajorPart, version.FileMinorPart, version.FileBuildPart));
			}

			// The global properties are set before this call, so they are already on the build
			// engine when the base factory creates the project.
			base.CreateProject(fileName, location, name, flags, ref projectGuid, out project, out canceled);

			UpdateProjectFolderLocations(fileName);
		}

		/// <summary>
		/// Updates the project folder locations.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		private void UpdateProjectFolderLocations(string fileName)
		{
			// The lock is an instance field, so it only serializes updates made through this
			// factory.
			lock (this._fileLoationLock)
			{
				List<string> projectFolderLocations = this.LoadProjectFolderLocations();

				// The folder is lowercased because Contains compares case-sensitively, and this
				// stops C:\Src and c:\src from becoming two entries.
				string projectFolderLocation = Path.GetDirectoryName(fileName).ToLower();
				if (projectFolderLocations.Contains(projectFolderLocation))
				{
					projectFolderLocations.Remove(projectFolderLocation);
				}

				// The folder is moved to or added at the front, so opening a with the list [b, a,
				// c] gives [a, b, c].
				projectFolderLocations.Insert(0, projectFolderLocation);

				this.SaveProjectFolderLocations(projectFolderLocations);
			}
		}

		/// <summary>
		/// Saves the project folder locations.
		/// </summary>
		/// <param name="projectFolderLocations">The project folder locations.</param>
		private void SaveProjectFolderLocations(List<string> projectFolderLocations)
		{
			using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(PROJECT_FOLDER_LOCATIONS))
			{
				int i = 0;
				foreach (string projectFolderLocation in projectFolderLocations)
				{
					registryKey.SetValue(String.Format(PROJECT_FOLDER_LOCATION_VALUE, i++), projectFolderLocation);
					// At most 150 values, indexes 0 to 149, are written, so the oldest entry is
					// dropped once the list passes 150. Values are overwritten and never deleted,
					// but the list never gets shorter, so no old values are left past its end.
					if (i == 150)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Loads the project folder locations.
		/// </summary>
		private List<string> LoadProjectFolderLocations()
		{
			// CreateSubKey creates the key if it is missing, so on the first run this returns an
			// empty list.
			using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(PROJECT_FOLDER_LOCATIONS))
			{
				List<string> projectFolderLocations = new List<string>();

				int i = 0;
				string projectFolderLocation;
				// Values are read from index 0 onward until the first one that is missing or is
				// not a string, so a gap in the indexes ends the list.
				while ((projectFolderLocation = registryKey.GetValue(String.Format(PROJECT_FOLDER_LOCATION_VALUE, i++), null) as string) != null)
				{
					projectFolderLocations.Add(projectFolderLocation);
				}

				return projectFolderLocations;
			}
		}
	}
}
