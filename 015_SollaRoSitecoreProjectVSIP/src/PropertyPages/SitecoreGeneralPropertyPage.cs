/*
 * Loads the project's Sitecore settings from the MSBuild project into fields in BindProperties,
 * lets the attached control edit them through setters that mark the page dirty, and writes them
 * back in ApplyChanges. Source web projects are saved in one of two forms: with zero or one
 * project they go into the legacy SourceWebProject, SourceWebPhysicalPath and SourceWebVirtualPath
 * properties, and with more than one they become SourceWebProjects items carrying metadata.
 * Whenever the selection is saved or changed, build dependencies on non-Sitecore projects are
 * removed, re-added for the chosen web projects, and the solution build manager recalculates
 * dependencies. The _bindingProperties flag keeps the refill of the project list during binding
 * from marking the page dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Utils;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;


namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
	[Guid("3D79CEE1-7CAB-4420-AE65-82BC12DDAB1C")]
	[ComVisible(true)]
	public class SitecoreGeneralPropertyPage : TDSPropertyPageBase
	{
		#region Fields

		string _sourceWebProject;
		private AssemblyStatus _assemblyStatus;
		private string _sourceWebPhysicalPath;
		private string _sourceWebVirtualPath;
		private string _sitecoreDatabase;
		List<string> _excludedAssemblies;
		bool _manageRoles;
		/// <summary>
		/// Any add, remove or clear on this list raises CollectionChanged, which marks the page
		/// dirty unless binding is in progress.
		/// </summary>
		ObservableCollection<SourceWebProjectInfo> _sourceWebProjects = new ObservableCollection<SourceWebProjectInfo>();

		bool _sourceWebProjectChanged;
		private string _includeItemsChangedAfter;
		/// <summary>
		/// True only while BindProperties refills _sourceWebProjects, so that loading saved values
		/// is not mistaken for a user edit.
		/// </summary>
		bool _bindingProperties;
		bool _compactSitecoreItemsInProjectFile;
		SerializationFormats _serializationFormat;

		#endregion

		#region Constructor

		public SitecoreGeneralPropertyPage()
			: base()
		{
			// The control gets this page so it can read and set the properties below;
			// BindProperties calls its ReloadProperties once all fields are loaded.
			this.control = new SitecoreGeneralProperties(this);

			this._sourceWebProjects.CollectionChanged += _sourceWebProjects_CollectionChanged;

			this.Name = "General";
		}

		void _sourceWebProjects_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (!_bindingProperties)
				this.IsDirty = true;
		}
		#endregion

		#region PropertyPage Fields

		[DisplayName("SourceWebProject")]
		[Description("")]
		[Category("General")]
		public string SourceWebProject
		{
			get
			{
				return this._sourceWebProject;
			}
			set
			{
				// Setting the project also looks up its physical and virtual paths and replaces
				// the build dependencies at once, before ApplyChanges runs.
				_sourceWebProjectChanged = true;
				this._sourceWebProject = value;
				UpdateSourceWebProperties();
				IsDirty = true;
			}
		}


		[Category("General")]
		[DisplayName("AssemblyStatus")]
		[Description("")]
		public AssemblyStatus AssemblyStatus
		{
			get
			{
				return _assemblyStatus;
			}
			set
			{
				_assemblyStatus = value;
				this.IsDirty = true;
			}
		}

		[Description("")]
		[Category("General")]
		[DisplayName("SourceWebPhysicalPath")]
		public string SourceWebPhysicalPath
		{
			// Read-only; the value comes from the project file in BindProperties, from the
			// selected project in UpdateSourceWebProperties, or from the single listed project in
			// ApplyChanges.
			get { return _sourceWebPhysicalPath; }

		}
		[DisplayName("SourceWebVirtualPath")]
		[Category("General")]
		[Description("The output file holding assembly metadata.")]
		public string SourceWebVirtualPath
		{
			get { return this._sourceWebVirtualPath; }

		}

		[Category("General")]
		[Description("The database this tds project communicates with.")]
		[DisplayName("SitecoreDatabase")]
		public string SitecoreDatabase
		{
			get { return this._sitecoreDatabase; }
			set { _sitecoreDatabase = value; IsDirty = true; }
		}

		[Category("General")]
		[DisplayName("ExcludedAssemblies")]
		[Description("Assemblies that will be excluded from the code deployment.")]
		public List<string> ExcludedAssemblies
		{
			get { return _excludedAssemblies; }
			set { _excludedAssemblies = value; IsDirty = true; }
		}

		[DisplayName("ManageRoles")]
		[Category("General")]
		[Description("Show the Sitecore roles folder in the solution and allow TDS to get roles from Sitecore")]
		public bool ManageRoles
		{
			get { return _manageRoles; }
			set { _manageRoles = value; IsDirty = true; }
		}

		[Category("General")]
		[DisplayName("IncludeItemsChangedAfter")]
		[Description("DateTime in yyyy-mm-dd format to use to include new items in the build")]
		public string IncludeItemsChangedAfter
		{
			get
			{
				return _includeItemsChangedAfter;
			}
			set
			{
				_includeItemsChangedAfter = value;
				IsDirty = true;
			}
		}

		/// <summary>
		/// Returned as the live ObservableCollection, so edits made through this interface mark the
		/// page dirty by way of CollectionChanged.
		/// </summary>
		public ICollection<SourceWebProjectInfo> SourceWebProjects
		{
			get { return _sourceWebProjects; }
		}

		[Description("Re-formats the project file to make performing merges much easier")]
		[Category("General")]
		[DisplayName("Compress Sitecore items in the project file")]
		public bool CompactSitecoreItemsInProjectFile
		{
			get { return _compactSitecoreItemsInProjectFile; }
			set { _compactSitecoreItemsInProjectFile = value; IsDirty = true; }
		}

		[DisplayName("Serialization Format")]
		[Category("General")]
		[Description("Changes the serialization format used by the project")]
		public SerializationFormats SerializationFormat
		{
			get { return _serializationFormat; }
			set { _serializationFormat = value; IsDirty = true; }
		}

		#endregion

		#region Method Overrides

		protected override void BindProperties()
		{
			try
			{

				this._sourceWebVirtualPath = ProjectMgr.GetProjectProperty("SourceWebVirtualPath", true);
				// Raised before Clear and Add below, and lowered after the item loop, so those
				// collection changes do not set IsDirty.
				this._bindingProperties = true;
				this._sourceWebProject = ProjectMgr.GetProjectProperty("SourceWebProject", true);
				this._sourceWebPhysicalPath = ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);
				this._sourceWebVirtualPath = ProjectMgr.GetProjectProperty("SourceWebVirtualPath", true);

				_sourceWebProjects.Clear();

				// The legacy single-project value goes first in the list, with its paths and id
				// looked up through Support rather than read from stored properties.
				if (!string.IsNullOrEmpty(_sourceWebProject))
				{
					var paths = Support.GetProjectPaths(this.ProjectMgr, _sourceWebProject);

					_sourceWebProjects.Add(new SourceWebProjectInfo
					{
						Signature = _sourceWebProject,
						PhysicalPath = paths.PhysicalPath,
						VirtualPath = paths.VirtualPath,
						ProjectId = paths.ProjectId
					});
				}

				foreach (ProjectItem pi in this.ProjectMgr.BuildProject.GetItems("SourceWebProjects"))
				{
					// Skips the item whose include equals the legacy value so it is not listed
					// twice; with SourceWebProject "A" and items A and B, the list becomes A
					// (looked up) then B (from metadata). Missing or malformed SourceWebProjectId
					// metadata makes new Guid throw, which ends up in the catch below.
					if (pi.EvaluatedInclude != _sourceWebProject)
					{
						_sourceWebProjects.Add(new SourceWebProjectInfo
						{
							Signature = pi.EvaluatedInclude,
							PhysicalPath = pi.GetMetadataValue("SourceWebPhysicalPath"),
							VirtualPath = pi.GetMetadataValue("SourceWebVirtualPath"),
							ProjectId = new Guid(pi.GetMetadataValue("SourceWebProjectId"))
						});
					}
				}

				_bindingProperties = false;


				string compactSitecoreItems = ProjectMgr.GetProjectProperty("CompactSitecoreItemsInProjectFile", true);
				// ApplyChanges writes bool.ToString(), that is "True" or "False", so the
				// comparison lowercases first; null or any other text gives false.
				if (compactSitecoreItems != null && compactSitecoreItems.ToLower() == "true")
				{
					_compactSitecoreItemsInProjectFile = true;
				}
				else
				{
					_compactSitecoreItemsInProjectFile = false;
				}

				string manageRoles = ProjectMgr.GetProjectProperty("ManageRoles", true);
				if (manageRoles != null && manageRoles.ToLower() == "true")
				{
					_manageRoles = true;
				}
				else
				{
					_manageRoles = false;
				}

				string serializationFormat = ProjectMgr.GetProjectProperty("SerializationFormat", true);
				// The parse is case-sensitive, and ApplyChanges writes the exact enum name; a
				// missing or unknown value falls back to Item.
				if (!Enum.TryParse<SerializationFormats>(serializationFormat, out _serializationFormat))
					_serializationFormat = SerializationFormats.Item;

				string assemblyStatus = ProjectMgr.GetProjectProperty("AssemblyStatus", true);
				// An empty value leaves the field as it was; otherwise the parse ignores case, and
				// an unparsable value sets the field to the enum's default.
				if (!string.IsNullOrEmpty(assemblyStatus))
					Enum.TryParse<AssemblyStatus>(assemblyStatus, true, out _assemblyStatus);

				this._sitecoreDatabase = this.ProjectMgr.GetProjectProperty("SitecoreDatabase", true);

				if (string.IsNullOrEmpty(this._sitecoreDatabase))
					this._sitecoreDatabase = "master";

				// Wildcards are stored escaped in item includes and shown unescaped here, so
				// "Foo.%2a.dll" is edited as "Foo.*.dll"; ApplyChanges applies the reverse
				// replacement.
				this._excludedAssemblies = this.ProjectMgr.BuildProject.GetItems("ExcludedAssemblies").ToArray().Select(ea => ea.EvaluatedInclude.Replace("%2a", "*").Replace("%3f", "?")).ToList();

				if (string.IsNullOrEmpty(this.ProjectMgr.BuildProject.GetPropertyValue("EnableCodeGeneration")))
				{
					// Written straight to the build project when absent, and the page is marked
					// dirty, so opening the page on such a project leaves it with unsaved changes.
					this.ProjectMgr.BuildProject.SetProperty("EnableCodeGeneration", "false");
					this.IsDirty = true;
				}


				var includeItemsChangedAfterProp = this.ProjectMgr.BuildProject.GetProperty("IncludeItemsChangedAfter");
				if (includeItemsChangedAfterProp != null)
					_includeItemsChangedAfter = includeItemsChangedAfterProp.UnevaluatedValue;
				else
					_includeItemsChangedAfter = null;

				((SitecoreGeneralProperties)control).ReloadProperties();
			}
			catch (SystemException)
			{
				// Every SystemException raised while reading, including a bad project id, is
				// replaced by this message without the original exception.
				throw new ApplicationException("There was an error getting the properties for the project. " +
					"Please verify that the current configuration exists in the project file.");
			}

		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Writes every field back to the project; source web projects are handled first because
		/// their storage form depends on how many are listed.
		/// </summary>
		protected override int ApplyChanges()
		{
			const int S_OK = 0;

			// With several projects the legacy fields are cleared and each project is stored as an
			// item with its own dependency and reference.
			if (SourceWebProjects.Count > 1)
			{
				_sourceWebPhysicalPath = null;
				_sourceWebVirtualPath = null;
				_sourceWebProject = null;

				StoreSourceWebProjectItems();
			}
			else
			{
				// With zero or one project, both the items and the legacy properties are removed
				// along with old dependencies and references, and the legacy properties are then
				// rewritten below.
				ClearSourceWebProjectItems();

				RemoveExistingDependencies();
				Support.ClearSourceWebProjectReferences(this.ProjectMgr.BuildProject);

				//if there is at least one web project, set it as the default
				if (SourceWebProjects.Count == 1)
				{
					// Single cannot throw here because the count was just checked to be exactly
					// one.
					var swp = SourceWebProjects.Single();


					_sourceWebPhysicalPath = swp.PhysicalPath;
					_sourceWebVirtualPath = swp.VirtualPath;
					_sourceWebProject = swp.Signature;

					var dependency = new BuildDependency(ProjectMgr, swp.ProjectId);

					this.ProjectMgr.AddBuildDependency(dependency);

					IVsSolutionBuildManager2 buildManager = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
					// After a dependency is added, the solution build manager recalculates project
					// dependencies.
					buildManager.CalculateProjectDependencies();
				}
				else
				{
					_sourceWebPhysicalPath = null;
					_sourceWebVirtualPath = null;
					_sourceWebProject = null;
				}

				//store values in old manner
				this.ProjectMgr.SetProjectProperty("SourceWebVirtualPath", this._sourceWebVirtualPath);
				// With no projects listed, all three legacy properties are set to null.
				this.ProjectMgr.SetProjectProperty("SourceWebProject", this._sourceWebProject);
				this.ProjectMgr.SetProjectProperty("SourceWebPhysicalPath", this._sourceWebPhysicalPath);

				Support.AddSitecoreWebProjectReference(this.ProjectMgr.BuildProject, _sourceWebProject, _sourceWebVirtualPath, _sourceWebPhysicalPath);
			}

			this.ProjectMgr.SetProjectProperty("CompactSitecoreItemsInProjectFile", this._compactSitecoreItemsInProjectFile.ToString());
			this.ProjectMgr.SetProjectProperty("ManageRoles", this._manageRoles.ToString());

			// The stored format is read before anything is written so the switch between Item and
			// YML can be detected.
			var previousSerializationFormat = ProjectMgr.GetProjectProperty("SerializationFormat", true);
			// Switching to YML while .item files exist asks the user: Cancel reverts the field and
			// the control to Item, Yes saves YML and upgrades the project, and No writes no
			// format, leaving the stored value unchanged while the field stays YML.
			if (_serializationFormat == SerializationFormats.YML && previousSerializationFormat != SerializationFormats.YML.ToString())
			{
				var items = ProjectMgr.BuildProject.GetItems("SitecoreItem").Where(pi => pi.EvaluatedInclude.EndsWith(".item", System.StringComparison.InvariantCultureIgnoreCase));
				if (items.Any())
				{
					var result = Support.ShowQuestionMessage(Resources.UpgradeToYamlQuestion, MessageBoxButtons.YesNoCancel);
					if (result == DialogResult.Cancel)
					{
						_serializationFormat = SerializationFormats.Item;
						((SitecoreGeneralProperties)control).ReloadSerializationProperty();
					}
					else if (result == DialogResult.Yes)
					{
						this.ProjectMgr.SetProjectProperty("SerializationFormat", _serializationFormat.ToString());

						// Do the upgrade.
						Support.UpgradeProjectToYaml((SitecoreProjectNode)ProjectMgr);
					}
				}
				else
					this.ProjectMgr.SetProjectProperty("SerializationFormat", _serializationFormat.ToString());
			}
			// Switching back to Item while .yml files exist asks the user; No restores YML in the
			// field and the control, and the resulting value is saved either way.
			if (_serializationFormat == SerializationFormats.Item && previousSerializationFormat == SerializationFormats.YML.ToString())
			{
				var items = ProjectMgr.BuildProject.GetItems("SitecoreItem").Where(pi => pi.EvaluatedInclude.EndsWith(".yml", System.StringComparison.InvariantCultureIgnoreCase));
				if (items.Any())
				{
					var result = Support.ShowQuestionMessage(Resources.ChangeSerilizationToItem, MessageBoxButtons.YesNo);
					if (result == System.Windows.Forms.DialogResult.No)
					{
						_serializationFormat = SerializationFormats.YML;
						((SitecoreGeneralProperties)control).ReloadSerializationProperty();
					}
				}
				this.ProjectMgr.SetProjectProperty("SerializationFormat", _serializationFormat.ToString());
			}

			this.ProjectMgr.SetProjectProperty("SitecoreDatabase", this._sitecoreDatabase);
			this.ProjectMgr.SetProjectProperty("AssemblyStatus", _assemblyStatus.ToString());

			//all excluded asseblies are being imported from the targets file if "excluded files are imported", so we do not do anything to them.

			var excludedAssemblies = ProjectMgr.BuildProject.GetItems("ExcludedAssemblies");

			//save excluded assemblies if none of them are imported. 
			if (!excludedAssemblies.Where(pi => pi.IsImported).Any())
			{
				//remove all the items not imported.
				this.ProjectMgr.BuildProject.RemoveItems(excludedAssemblies);

				// Runs only when no ExcludedAssemblies item is imported; all existing items are
				// removed and the list is re-added with * and ? escaped as %2a and %3f. If any
				// item is imported, edits to the list are not saved.
				foreach (string ea in _excludedAssemblies)
				{
					this.ProjectMgr.BuildProject.AddItem("ExcludedAssemblies", ea.Replace("*", "%2a").Replace("?", "%3f"));
				}
			}

			((SitecoreProjectNode)ProjectMgr).RefreshSitecoreRolesContainer();

			// An empty or null value removes the property element instead of storing an empty
			// string.
			if (!string.IsNullOrEmpty(this._includeItemsChangedAfter))
				this.ProjectMgr.SetProjectProperty("IncludeItemsChangedAfter", this._includeItemsChangedAfter);
			else
				this.RemoveProperty("IncludeItemsChangedAfter");

			((SitecoreProjectNode)this.ProjectMgr).UpdateAutocopyWebProject();

			this.IsDirty = false;
			// Zero is the success code returned to the property page host.
			return S_OK;
		}

		/// <summary>
		/// Removes both storage forms of the source web projects: the three legacy properties and
		/// every SourceWebProjects item.
		/// </summary>
		private void ClearSourceWebProjectItems()
		{
			RemoveProperty("SourceWebVirtualPath");
			RemoveProperty("SourceWebProject");
			RemoveProperty("SourceWebPhysicalPath");

			// ToList copies the items first, so the removal does not iterate the project's live
			// item collection.
			this.ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SourceWebProjects").ToList());
		}

		/// <summary>
		/// Deletes the property's XML element from its parent; a property that is not defined is
		/// ignored.
		/// </summary>
		private void RemoveProperty(string propertyName)
		{
			var property = this.ProjectMgr.BuildProject.GetProperty(propertyName);
			if (property != null)
			{
				property.Xml.Parent.RemoveChild(property.Xml);
			}
		}

		/// <summary>
		/// Replaces all stored projects: clears both storage forms and the old dependencies and
		/// references, then, for each listed project, adds an item with path and id metadata, a
		/// build dependency, a dependency recalculation and a web project reference.
		/// </summary>
		private void StoreSourceWebProjectItems()
		{
			ClearSourceWebProjectItems();

			RemoveExistingDependencies();
			Support.ClearSourceWebProjectReferences(this.ProjectMgr.BuildProject);

			foreach (var swp in SourceWebProjects)
			{
				var pi = ProjectMgr.BuildProject.AddItem("SourceWebProjects", swp.Signature).Single();
				pi.SetMetadataValue("SourceWebPhysicalPath", swp.PhysicalPath);
				pi.SetMetadataValue("SourceWebVirtualPath", swp.VirtualPath);
				pi.SetMetadataValue("SourceWebProjectId", swp.ProjectId.ToString());

				var dependency = new BuildDependency(ProjectMgr, swp.ProjectId);

				this.ProjectMgr.AddBuildDependency(dependency);

				IVsSolutionBuildManager2 buildManager = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
				buildManager.CalculateProjectDependencies();

				Support.AddSitecoreWebProjectReference(ProjectMgr.BuildProject, swp.Signature, swp.VirtualPath, swp.PhysicalPath);
			}

		}

		/// <summary>
		/// Old dependencies are removed whether or not the new project resolves; a new dependency
		/// is added only when both its physical and virtual paths are non-empty.
		/// </summary>
		private void UpdateSourceWebProperties()
		{
			var paths = Support.GetProjectPaths(ProjectMgr, _sourceWebProject);
			_sourceWebPhysicalPath = paths.PhysicalPath;
			_sourceWebVirtualPath = paths.VirtualPath;

			//remove old dependency..

			RemoveExistingDependencies();

			if (!string.IsNullOrEmpty(paths.PhysicalPath) && !string.IsNullOrEmpty(paths.VirtualPath))
			{
				var dependency = new BuildDependency(ProjectMgr, paths.ProjectId);

				this.ProjectMgr.AddBuildDependency(dependency);

				IVsSolutionBuildManager2 buildManager = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
				buildManager.CalculateProjectDependencies();
			}
		}

		/// <summary>
		/// Removes each existing build dependency whose project kind is not
		/// guidSitecoreProjectFactory, so dependencies on projects of that kind are kept.
		/// </summary>
		private void RemoveExistingDependencies()
		{
			var existingDependencies = Support.GetExistingDependencies(ProjectMgr);

			foreach (var ebd in existingDependencies)
			{
				var projTypeGuid = Support.GetProjectKind(ebd);
				if (projTypeGuid != GuidList.guidSitecoreProjectFactory)
					this.ProjectMgr.RemoveBuildDependency(ebd);
			}
		}

		/// <summary>
		/// False, so the values are read from and written to the main project file rather than a
		/// per-user file.
		/// </summary>
		protected override bool EditingPerUserFile
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Applies the same test ApplyChanges uses to decide whether the excluded assemblies list
		/// can be saved: true if any ExcludedAssemblies item comes from an imported file.
		/// </summary>
		internal bool IsExcludedFilesImported()
		{
			var excludedAssemblies = ProjectMgr.BuildProject.GetItems("ExcludedAssemblies");
			return excludedAssemblies.Where(pi => pi.IsImported).Any();
		}

		/// <summary>
		/// Signature is used as the SourceWebProjects item include and is compared with the legacy
		/// SourceWebProject value to avoid listing a project twice.
		/// </summary>
		public class SourceWebProjectInfo
		{
			public string Signature { get; set; }
			public string PhysicalPath { get; set; }
			public string VirtualPath { get; set; }
			public Guid ProjectId { get; set; }
		}
		#endregion

	}
}
