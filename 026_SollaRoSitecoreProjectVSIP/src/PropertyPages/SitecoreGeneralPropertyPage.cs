/*
 * Edits general project settings that are stored as MSBuild properties and items: source web
 * projects, assembly status, Sitecore database, excluded assemblies, role management and an
 * include-items-changed-after value. BindProperties reads them into fields and refreshes the
 * SitecoreGeneralProperties control, which edits them through the public properties; their setters
 * mark the page dirty. ApplyChanges writes the fields back. A single source web project is stored
 * as three properties, while several are stored as SourceWebProjects items with path and id
 * metadata. In both cases a build dependency on each web project is added after the existing
 * non-Sitecore dependencies are removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using SollaRo.SitecoreProject.VSIP.Utils;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
  [Guid("3D79CEE1-7CAB-4420-AE65-82BC12DDAB1C")]
  [ComVisible(true)]
  public class SitecoreGeneralPropertyPage : TDSPropertyPageBase
  {
    private string _sourceWebProject;
    private AssemblyStatus _assemblyStatus;
    private string _sourceWebPhysicalPath;
    private string _sourceWebVirtualPath;
    private string _sitecoreDatabase;
    private List<string> _excludedAssemblies;
    private bool _manageRoles;
    private bool _sourceWebProjectChanged = false;
    private string _includeItemsChangedAfter;
    /// <summary>
    /// Set to true while BindProperties refills _sourceWebProjects, so the resulting collection
    /// events do not mark the page dirty.
    /// </summary>
    private bool _bindingProperties = false;

    /// <summary>
    /// The control edits this collection through SourceWebProjects. Any add, remove or clear
    /// outside binding marks the page dirty.
    /// </summary>
    private ObservableCollection<SourceWebProjectInfo> _sourceWebProjects = new ObservableCollection<SourceWebProjectInfo>();
    public SitecoreGeneralPropertyPage() : base()
    {
      control = new SitecoreGeneralProperties(this);

      _sourceWebProjects.CollectionChanged += _sourceWebProjects_CollectionChanged;
      Name = "General";

    }

    void _sourceWebProjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (!_bindingProperties)
      {
        IsDirty = true;
      }
    }

    [
    Description(""),
    Category("General"),
    DisplayName("SourceWebProject")
    ]
    public string SourceWebProject
    {
      get { return _sourceWebProject; }
      // Changing the project immediately recomputes both paths and replaces the solution build
      // dependency, before the page is applied.
      set
      {
        _sourceWebProjectChanged = true;
        _sourceWebProject = value;
        UpdateSourceWebProperties();
        IsDirty = true;
      }
    }

    [
    Description(""),
    DisplayName("AssemblyStatus"),
    Category("General")
    ]
    public AssemblyStatus AssemblyStatus
    {
      get { return _assemblyStatus; }
      set
      {
        _assemblyStatus = value;
        IsDirty = true;
      }
    }


    [
    Category("General"),
    Description(""),
    DisplayName("SourceWebPhysicalPath")
    ]
    public string SourceWebPhysicalPath
    {
      // Read-only here. BindProperties, UpdateSourceWebProperties and ApplyChanges fill it from
      // the chosen web project.
      get { return _sourceWebPhysicalPath; }
    }

    [
    Category("General"),
    Description("The output file holding assembly metadata."),
    DisplayName("SourceWebVirtualPath")
    ]
    public string SourceWebVirtualPath
    {
      get { return _sourceWebVirtualPath; }
    }

    [
    Description("The database this tds project communicates with."),
    Category("General"),
    DisplayName("SitecoreDatabase")
    ]
    public string SitecoreDatabase
    {
      get { return _sitecoreDatabase; }
      set
      {
        _sitecoreDatabase = value;
        IsDirty = true;
      }
    }

    [
    Description("Assemblies that will be excluded from the code deployment."),
    DisplayName("ExcludedAssemblies"),
    Category("General")
    ]
    public List<string> ExcludedAssemblies
    {
      // Entries hold literal * and ? characters; they are escaped only when ApplyChanges writes
      // them to the project.
      get { return _excludedAssemblies; }
      set
      {
        _excludedAssemblies = value;
        IsDirty = true;
      }
    }

    [
    Category("General"),
    DisplayName("ManageRoles"),
    Description("Show the Sitecore roles folder in the solution and allow TDS to get roles from Sitecore")
    ]
    public bool ManageRoles
    {
      get { return _manageRoles; }
      set
      {
        _manageRoles = value;
        IsDirty = true;
      }
    }

    [
     Category("General"),
     Description("DateTime in yyyy-mm-dd format to use to include new items in the build"),
     DisplayName("IncludeItemsChangedAfter")
    ]
    public string IncludeItemsChangedAfter
    {
      set
      {
        _includeItemsChangedAfter = value;
        IsDirty = true;
      }
      get { return _includeItemsChangedAfter; }
    }

    public ICollection<SourceWebProjectInfo> SourceWebProjects
    {
      get { return _sourceWebProjects; }
    }

    protected override void BindProperties()
    {
      try
      {
        _sourceWebVirtualPath = ProjectMgr.GetProjectProperty("SourceWebVirtualPath", true);
        _bindingProperties = true;

        _sourceWebProject = ProjectMgr.GetProjectProperty("SourceWebProject", true);
        _sourceWebPhysicalPath = ProjectMgr.GetProjectProperty("SourceWebPhysicalPath", true);
        _sourceWebVirtualPath = ProjectMgr.GetProjectProperty("SourceWebVirtualPath", true);

        _sourceWebProjects.Clear();
        // When the single SourceWebProject property is set, it becomes the first entry, and its
        // paths and id are looked up through Support rather than read from the file.
        if (!string.IsNullOrEmpty(_sourceWebProject))
        {
          var projectInfo = Support.GetProjectPaths(ProjectMgr, _sourceWebProject);
          _sourceWebProjects.Add(new SourceWebProjectInfo { Signature = _sourceWebProject, PhysicalPath = projectInfo.PhysicalPath, VirtualPath = projectInfo.VirtualPath, ProjectId = projectInfo.ProjectId });
        }

        foreach (var item in ProjectMgr.BuildProject.GetItems("SourceWebProjects"))
        {
          // An item that repeats the single property's signature is skipped, so that project is
          // not listed twice.
          if (item.EvaluatedInclude != _sourceWebProject)
          {
            // A missing or malformed SourceWebProjectId makes the Guid constructor throw. Being a
            // SystemException, it surfaces as the ApplicationException below.
            _sourceWebProjects.Add(new SourceWebProjectInfo
                {
                    Signature = item.EvaluatedInclude, 
                    PhysicalPath = item.GetMetadataValue("SourceWebPhysicalPath"), 
                    VirtualPath = item.GetMetadataValue("SourceWebVirtualPath"), 
                    ProjectId = new Guid(item.GetMetadataValue("SourceWebProjectId"))
                });
          }
        }

        _bindingProperties = false;

        string ManageRolesString = ProjectMgr.GetProjectProperty("ManageRoles", true);
        // Only a case-insensitive "true" enables roles; a missing property or any other value
        // gives false.
        if (ManageRolesString != null && ManageRolesString.ToLower() == "true")
        {
          _manageRoles = true;
        }
        else
        {
          _manageRoles = false;
        }


        string assemblyStatus = ProjectMgr.GetProjectProperty("AssemblyStatus", true);
        if (!String.IsNullOrEmpty(assemblyStatus))
        {
          // Matching is case-insensitive. An unknown name sets the enum's default value, while an
          // empty or missing property keeps the previous value.
          Enum.TryParse(assemblyStatus, true, out _assemblyStatus);
        }

        _sitecoreDatabase = ProjectMgr.GetProjectProperty("SitecoreDatabase", true);
        if (string.IsNullOrEmpty(_sitecoreDatabase))
        {
          _sitecoreDatabase = "master";
        }

        // Reverses the escaping done in ApplyChanges; for example, Sitecore.%2a.dll reads back as
        // Sitecore.*.dll.
        _excludedAssemblies = this.ProjectMgr
                .BuildProject.GetItems("ExcludedAssemblies").ToArray()
                .Select(ea => ea.EvaluatedInclude.Replace("%2a", "*").Replace("%3f", "?"))
                .ToList<string>();

        // If GenerateMappedClasses has never been set, default it to false.
        if (this.ProjectMgr.BuildProject.GetProperty("EnableCodeGeneration") == null)
        {
            // Writing the default edits the project, so the page becomes dirty even though the
            // user changed nothing.
            this.ProjectMgr.BuildProject.SetProperty("EnableCodeGeneration", "false");
            this.IsDirty = true;
        }

        // The unevaluated value keeps any $(...) references as written, not their expansion.
        var includeItemsChangedAfter = ProjectMgr.BuildProject.GetProperty("IncludeItemsChangedAfter");
        if (includeItemsChangedAfter != null)
            _includeItemsChangedAfter = includeItemsChangedAfter.UnevaluatedValue;
        else
            _includeItemsChangedAfter = null;

        ((SitecoreGeneralProperties)control).ReloadProperties();
      }
      catch (SystemException)
      {
        // Any SystemException during binding is replaced by this message, and the original
        // exception is not attached.
        throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
      }
    }


    protected override int ApplyChanges()
    {
      string sitecoreDatabase = ProjectMgr.GetProjectProperty("SitecoreDatabase", true);
      if (string.IsNullOrEmpty(sitecoreDatabase))
      {
        sitecoreDatabase = "master";
      }

      // Two or more web projects go to SourceWebProjects items and the single-project properties
      // are dropped. Otherwise the items are cleared and zero or one project is written to the
      // three properties.
      if (SourceWebProjects.Count > 1)
      {
        _sourceWebPhysicalPath = null;
        _sourceWebVirtualPath = null;
        _sourceWebProject = null;
        StoreSourceWebProjectItems();
      }
      else
      {
        ClearSourceWebProjectItems();
        RemoveExistingDependencies();
        Support.ClearSourceWebProjectReferences(ProjectMgr.BuildProject);

        if (SourceWebProjects.Count == 1)
        {
          var sourceWeb = SourceWebProjects.Single();
          _sourceWebPhysicalPath = sourceWeb.PhysicalPath;
          _sourceWebVirtualPath = sourceWeb.VirtualPath;
          _sourceWebProject = sourceWeb.Signature;

          // Registers the web project as a build dependency of this project, then asks the
          // solution build manager to recompute dependencies.
          var buildDependency = new Microsoft.VisualStudio.Project.BuildDependency(ProjectMgr, sourceWeb.ProjectId);
          ProjectMgr.AddBuildDependency(buildDependency);

          IVsSolutionBuildManager2 service = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
          service.CalculateProjectDependencies();
        }
        else
        {
          _sourceWebPhysicalPath = null;
          _sourceWebVirtualPath = null;
          _sourceWebProject = null;
        }

        ProjectMgr.SetProjectProperty("SourceWebVirtualPath", _sourceWebVirtualPath);
        ProjectMgr.SetProjectProperty("SourceWebProject", _sourceWebProject);
        ProjectMgr.SetProjectProperty("SourceWebPhysicalPath", _sourceWebPhysicalPath);

        Support.AddSitecoreWebProjectReference(ProjectMgr.BuildProject, _sourceWebProject, _sourceWebVirtualPath, _sourceWebPhysicalPath);
      }


      // This is saved before RefreshSitecoreRolesContainer runs further down, so the refresh sees
      // the new value.
      ProjectMgr.SetProjectProperty("ManageRoles", _manageRoles.ToString());
      ProjectMgr.SetProjectProperty("SitecoreDatabase", _sitecoreDatabase);

      ProjectMgr.SetProjectProperty("AssemblyStatus", _assemblyStatus.ToString());
      var files = this.ProjectMgr.BuildProject.GetItems("ExcludedAssemblies");
      // Imported entries come from another file, so the list is rewritten only when none of its
      // entries is imported; IsExcludedFilesImported exposes the same test.
      if (!files.Where(pi => pi.IsImported).Any())
      {
          // Remove existing entries
          this.ProjectMgr.BuildProject.RemoveItems(files);

          // add the list to the property
          foreach (var ea in _excludedAssemblies)
          {
              // MSBuild reads * and ? in an item include as wildcards, so they are stored escaped
              // as %2a and %3f to keep the literal pattern.
              var outputPath =
                  ea.Replace("*", "%2a").Replace("?", "%3f");
              this.ProjectMgr.BuildProject.AddItem("ExcludedAssemblies", outputPath);
          }
      }

     ((SitecoreProjectNode)ProjectMgr).RefreshSitecoreRolesContainer();

      // An empty value removes the property instead of writing it as empty.
      if (!string.IsNullOrEmpty(_includeItemsChangedAfter))
        ProjectMgr.SetProjectProperty("IncludeItemsChangedAfter", _includeItemsChangedAfter);
      else
        RemoveProperty("IncludeItemsChangedAfter");

      ((SitecoreProjectNode)ProjectMgr).UpdateAutocopyWebProject();

      IsDirty = false;

      return VSConstants.S_OK;
    }

    /// <summary>
    /// Removes the three single-project properties and every SourceWebProjects item. ToList
    /// snapshots the items before they are removed.
    /// </summary>
    private void ClearSourceWebProjectItems()
    {
      RemoveProperty("SourceWebVirtualPath");
      RemoveProperty("SourceWebProject");
      RemoveProperty("SourceWebPhysicalPath");
      ProjectMgr.BuildProject.RemoveItems(ProjectMgr.BuildProject.GetItems("SourceWebProjects").ToList());      
    }

    /// <summary>
    /// Deletes the property's XML element from its parent. A property that is not defined is
    /// ignored.
    /// </summary>
    private void RemoveProperty(string propertyName)
    {
      var property = ProjectMgr.BuildProject.GetProperty(propertyName);
      if (property != null)
      {
        property.Xml.Parent.RemoveChild(property.Xml);
      }
    }

    /// <summary>
    /// Clears all earlier storage first, so repeated saves do not duplicate items. Then it adds one
    /// item with metadata, one build dependency and one reference per web project.
    /// </summary>
    private void StoreSourceWebProjectItems()
    {
      ClearSourceWebProjectItems();
      RemoveExistingDependencies();
      Support.ClearSourceWebProjectReferences(ProjectMgr.BuildProject);
      foreach (var webProject in _sourceWebProjects)
      {
        // AddItem returns a list; Single expects the signature to produce exactly one item.
        var projectItem = ProjectMgr.BuildProject.AddItem("SourceWebProjects", webProject.Signature).Single();
        projectItem.SetMetadataValue("SourceWebPhysicalPath", webProject.PhysicalPath);
        projectItem.SetMetadataValue("SourceWebVirtualPath", webProject.VirtualPath);
        projectItem.SetMetadataValue("SourceWebProjectId", webProject.ProjectId.ToString());

        var buildDependency = new Microsoft.VisualStudio.Project.BuildDependency(ProjectMgr, webProject.ProjectId);
        ProjectMgr.AddBuildDependency(buildDependency);

        IVsSolutionBuildManager2 service = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
        service.CalculateProjectDependencies();

        Support.AddSitecoreWebProjectReference(ProjectMgr.BuildProject, webProject.Signature, webProject.VirtualPath, webProject.PhysicalPath);
      }

    }

    /// <summary>
    /// Removes the current non-Sitecore dependencies, then adds a dependency on the new project
    /// only when both its physical and virtual paths are non-empty.
    /// </summary>
    private void UpdateSourceWebProperties()
    {
      var projectPaths = Support.GetProjectPaths(ProjectMgr, _sourceWebProject);
      _sourceWebPhysicalPath = projectPaths.PhysicalPath;
      _sourceWebVirtualPath = projectPaths.VirtualPath;

      RemoveExistingDependencies();

      if (!string.IsNullOrEmpty(projectPaths.PhysicalPath) && !string.IsNullOrEmpty(projectPaths.VirtualPath))
      {
        var buildDependency = new Microsoft.VisualStudio.Project.BuildDependency(ProjectMgr, projectPaths.ProjectId);
        ProjectMgr.AddBuildDependency(buildDependency);

        IVsSolutionBuildManager2 service = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
        service.CalculateProjectDependencies();
      }
    }

    /// <summary>
    /// Removes every build dependency except those on projects whose kind is the Sitecore project
    /// factory, so links to other projects of this kind survive.
    /// </summary>
    private void RemoveExistingDependencies()
    {
      var dependencies = Support.GetExistingDependencies(ProjectMgr);
      foreach (var existing in dependencies)
      {
        var guid = Support.GetProjectKind(existing);
        if (guid != GuidList.guidSitecoreProjectFactory)
        {
          ProjectMgr.RemoveBuildDependency(existing);
        }
      }
    }

    protected override bool EditingPerUserFile
    {
      get { return false; }
    }

    /// <summary>
    /// True when any ExcludedAssemblies entry is imported, the same case in which ApplyChanges
    /// leaves the list unchanged.
    /// </summary>
    internal bool IsExcludedFilesImported()
    {
        var files = ProjectMgr.BuildProject.GetItems("ExcludedAssemblies");
        return files.Where(pi => pi.IsImported).Any();
    }

    #region SourceWebProjectInfo

    /// <summary>
    /// One candidate web project. Signature is the value stored as the SourceWebProject property or
    /// as the include of a SourceWebProjects item.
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
