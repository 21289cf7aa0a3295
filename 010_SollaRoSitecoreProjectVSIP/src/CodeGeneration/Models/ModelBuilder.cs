/*
 * Turns project items and templates into serializable SitecoreItem and SitecoreTemplate models for
 * code generation. BuildTemplate and BuildItem call each other to resolve parents, and
 * BuildTemplate also recurses into base templates. Both share one cache keyed by ID, and each new
 * model is added before it is filled, so repeated and circular references return the same
 * instance. Field values are copied only for names in the fieldsForCodeGen set. Referenced
 * templates take their project names and extra properties from their owning project node, loaded
 * once per node caption; all other models take them from the constructor's settings and property
 * dictionary.
 */
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
  internal class ModelBuilder : IModelBuilder
  {
    /// <summary>
    /// Holds every model either Build method has made in this builder, keyed by item ID. An entry
    /// may be a plain SitecoreItem or a SitecoreTemplate.
    /// </summary>
    Dictionary<Guid, SitecoreItem> _builtTemplateCache = new Dictionary<Guid, SitecoreItem>();
    /// <summary>
    /// Extra properties of referenced projects, keyed by the project node's Caption, so each
    /// project's provider is queried only once.
    /// </summary>
    Dictionary<string, Dictionary<string, string>> _additionalPropertiesCache = new Dictionary<string, Dictionary<string, string>>();
    Dictionary<string, string> _additionalProperties;
    GlobalSettings _settings;

    public ModelBuilder( Dictionary<string, string> additionalProperties, GlobalSettings settings )
    {
      _additionalProperties = additionalProperties;
      _settings = settings;
    }

    /// <summary>
    /// Builds a template model with its own fields, its base templates and its parent.
    /// templateStack holds the template IDs on the current base-template chain and is created only
    /// on the outermost call.
    /// </summary>
    public SitecoreTemplate BuildTemplate( TemplateItem templateItem, CodeGenDataSource sitecoreDataSource, HashSet<string> fieldsForCodeGen, Stack<Guid> templateStack = null )
    {
      if( templateStack == null )
      {
        templateStack = new Stack<Guid>();
        templateStack.Push( templateItem.ID );
      }

      SitecoreTemplate template;
      // A cached plain SitecoreItem, such as one made earlier by BuildItem for the same ID, cannot
      // serve as a template, so it is removed and the template is rebuilt.
      if( _builtTemplateCache.ContainsKey( templateItem.ID ) )
      {
        var cachedTemplate = _builtTemplateCache[templateItem.ID] as SitecoreTemplate;
        if( cachedTemplate != null )
        {
          return cachedTemplate;
        }
        _builtTemplateCache.Remove( templateItem.ID );
      }
      template = new SitecoreTemplate();
      template.ID = templateItem.ID;
      // The template is cached before its fields, bases and parent are filled, so a cycle that
      // comes back to this ID gets this same, still incomplete, instance instead of recursing
      // forever.
      _builtTemplateCache.Add( templateItem.ID, template );
      template.Name = templateItem.Name;
      template.Path = templateItem.Path;
      var metadata = sitecoreDataSource.Metadata[templateItem.ID];
      // Without metadata, Data and Namespace fall back to empty strings and ReferencedItem is
      // false.
      template.Data = metadata != null ? metadata.CodeGenData : "";
      template.Namespace = metadata != null ? metadata.CodeGenNamespace : "";
      template.ReferencedItem = metadata != null && metadata.Action == Actions.ReferencedItem;

      if( template.ReferencedItem )
      {
        // For referenced templates, the target and TDS project names come from the owning project
        // node, and both paths are left null.
        var node = (SitecoreProjectNode)metadata.Node.ProjectMgr;
        template.TargetProjectName = node.CodeGenTargetProject;
        template.TargetProjectPath = null;
        template.TDSProjectName = node.Caption;
        template.TDSProjectPath = null;

        // This is the cached dictionary instance, shared by every referenced template from the
        // same project. The else branch instead gives each model its own copy.
        template.AdditionalProperties = GetCachedReferencedProjectProperties( node );
      }
      else
      {
        template.TargetProjectName = _settings.TargetProjectName;
        template.TargetProjectPath = _settings.TargetProjectPath;
        template.TDSProjectName = _settings.TDSProjectName;
        template.TDSProjectPath = _settings.TDSProjectPath;
        template.AdditionalProperties = new Dictionary<string, string>( _additionalProperties );
      }

      var templateId = Guid.Empty;
      // If the template property is not a GUID, TryParse leaves templateId as Guid.Empty.
      Guid.TryParse( templateItem.Properties["template"], out templateId );
      template.TemplateId = templateId;
      template.TemplateName = templateItem.TemplateName;

      foreach( var section in templateItem.Sections )
      {
        foreach( TemplateFieldItem field in section.OwnFields )
        {
          // Only fields that have metadata and are not in the deleted set become SitecoreField
          // entries. Type falls back to an empty string when the field has no Type value.
          if( sitecoreDataSource.Metadata.ContainsKey( field.ID ) && !sitecoreDataSource.DeletedItems.Contains( field.ID ) )
          {
            var fieldMetadata = sitecoreDataSource.Metadata[field.ID];
            var referencedItem = sitecoreDataSource.GetReferencedItem( field.ID );
            SitecoreField sitecoreField = new SitecoreField()
            {
              ID = field.ID,
              Name = field.Name,
              Type = field.Fields["Type"] ?? "",
              Data = fieldMetadata != null ? fieldMetadata.CodeGenData : "",
              Path = referencedItem != null ? referencedItem.Path : "",
              ReferencedItem = fieldMetadata != null && fieldMetadata.Action == Actions.ReferencedItem
            };
            ApplySitecoreFields( sitecoreField, referencedItem, fieldsForCodeGen );
            template.Fields.Add( sitecoreField );
          }
        }
      }

      foreach( var baseTemplateId in templateItem.BaseTemplateIds )
      {
        // A base ID already on the chain is skipped. For a loop A -> B -> A, A lists B as a base,
        // but B does not list A again.
        if( !templateStack.Contains( baseTemplateId ) )
        {
          templateStack.Push( baseTemplateId );
          // A cached template is reused. Otherwise the base is looked up in the data source and
          // built recursively, then looked up in ExternalReferencedTemplates. A base found in
          // neither is left out.
          if( _builtTemplateCache.ContainsKey( baseTemplateId ) && _builtTemplateCache[baseTemplateId] is SitecoreTemplate )
          {
            template.BaseTemplates.Add( _builtTemplateCache[baseTemplateId] as SitecoreTemplate );
          }
          else
          {
            var referencedTemplate = sitecoreDataSource.GetReferencedItem( baseTemplateId ) as TemplateItem;
            if( referencedTemplate != null )
            {
              template.BaseTemplates.Add( BuildTemplate( referencedTemplate, sitecoreDataSource, fieldsForCodeGen, templateStack ) );
            }
            else if( sitecoreDataSource.ExternalReferencedTemplates.ContainsKey( baseTemplateId ) )
            {
              template.BaseTemplates.Add( sitecoreDataSource.ExternalReferencedTemplates[baseTemplateId] );
            }
          }
          // Popping after each base keeps the stack equal to the current ancestor chain, so
          // sibling bases that share an ancestor may each include it.
          templateStack.Pop();
        }
      }

      var dependentParentId = templateItem.Properties["parent"];
      if( !string.IsNullOrEmpty( dependentParentId ) )
      {
        // A non-empty parent property must hold a GUID, because Guid.Parse throws otherwise. A
        // parent not found in the data source leaves Parent null.
        var dependentParent = Guid.Parse( dependentParentId );
        var parentTMLItem = sitecoreDataSource.GetReferencedItem( dependentParent );
        if( parentTMLItem != null )
        {
          // BuildItem returns any cached model for the parent ID, and that model may already be a
          // template.
          template.Parent = BuildItem( parentTMLItem, sitecoreDataSource, fieldsForCodeGen );
        }
      }

      // Copies the template item's own values for the fields named in fieldsForCodeGen.
      ApplySitecoreFields( template, templateItem, fieldsForCodeGen );

      return template;
    }

    /// <summary>
    /// Returns the extra properties of a referenced project. It creates a
    /// VisualStudioProjectResourceProvider, over the global DTE service and the project's Sitecore
    /// cache, only on the first request for a given Caption.
    /// </summary>
    private Dictionary<string, string> GetCachedReferencedProjectProperties( SitecoreProjectNode referencedProject )
    {
      var projectPath = referencedProject.Caption;
      Dictionary<string, string> additionalProperties;
      if( !_additionalPropertiesCache.TryGetValue( projectPath, out additionalProperties ) )
      {
        IProjectResourceProvider provider = new VisualStudioProjectResourceProvider(
                              (EnvDTE80.DTE2)Microsoft.VisualStudio.Shell.Package.GetGlobalService( typeof( Microsoft.VisualStudio.Shell.Interop.SDTE ) ),
                              referencedProject.Cache.SitecoreCache,
                              referencedProject );
        additionalProperties = provider.GetAdditionalProperties();
        _additionalPropertiesCache[projectPath] = additionalProperties;
      }
      return additionalProperties;
    }

    /// <summary>
    /// Builds a plain item model using the builder's own project settings. Any cached model for the
    /// ID, template or not, is returned unchanged.
    /// </summary>
    public SitecoreItem BuildItem( IItem item, CodeGenDataSource sitecoreDataSource, HashSet<string> fieldsForCodeGen )
    {
      if( _builtTemplateCache.ContainsKey( item.ID ) )
      {
        return _builtTemplateCache[item.ID];
      }

      var sitecoreItem = new SitecoreItem();
      sitecoreItem.ID = item.ID;
      var metadata = sitecoreDataSource.Metadata[item.ID];
      // The item is added to the cache before its parent is resolved, so a parent chain that loops
      // back returns this instance.
      _builtTemplateCache.Add( item.ID, sitecoreItem );
      sitecoreItem.Name = item.Name;
      sitecoreItem.Path = item.Path;
      sitecoreItem.Data = metadata != null ? metadata.CodeGenData : "";
      sitecoreItem.Namespace = metadata != null ? metadata.CodeGenNamespace : "";
      sitecoreItem.TargetProjectName = _settings.TargetProjectName;
      sitecoreItem.TargetProjectPath = _settings.TargetProjectPath;
      sitecoreItem.TDSProjectName = _settings.TDSProjectName;
      sitecoreItem.TDSProjectPath = _settings.TDSProjectPath;
      // Each item gets its own copy of the constructor's properties, so editing one model's
      // dictionary does not affect the others.
      sitecoreItem.AdditionalProperties = new Dictionary<string, string>( _additionalProperties );

      var templateId = Guid.Empty;
      Guid.TryParse( item.Properties["template"], out templateId );
      sitecoreItem.TemplateId = templateId;
      sitecoreItem.TemplateName = item.TemplateName;

      var dependentParentId = item.Properties["parent"];
      if( !string.IsNullOrEmpty( dependentParentId ) )
      {
        var dependentParent = Guid.Parse( dependentParentId );
        var parentTMLItem = sitecoreDataSource.GetReferencedItem( dependentParent );
        if( parentTMLItem != null )
        {
          // Template parents go through BuildTemplate so they get their fields and base templates;
          // any other parent becomes a plain item.
          if( parentTMLItem is TemplateItem )
            sitecoreItem.Parent = BuildTemplate( parentTMLItem as TemplateItem, sitecoreDataSource, fieldsForCodeGen );
          else
            sitecoreItem.Parent = BuildItem( parentTMLItem, sitecoreDataSource, fieldsForCodeGen );
        }
      }

      ApplySitecoreFields( sitecoreItem, item, fieldsForCodeGen );

      return sitecoreItem;
    }

    /// <summary>
    /// Copies the values of fields named in fieldsForCodeGen. Nothing is copied when either the set
    /// or the item is null.
    /// </summary>
    private void ApplySitecoreFields( SitecoreItem scItem, IItem item, HashSet<string> fieldsForCodeGen )
    {
      if( fieldsForCodeGen != null && item != null )
      {
        // The cast needs the item's Fields to be a List<Field> at run time, or an
        // InvalidCastException is thrown.
        foreach( Field field in (List<Field>)item.Fields )
        {
          if( fieldsForCodeGen.Contains( field.Name ) )
          {
            // SitecoreFields keeps one value per name, the last one seen across languages and
            // versions. AllSitecoreFields keeps one value per name, language and version.
            scItem.SitecoreFields[field.Name] = field.Value;
            scItem.AllSitecoreFields[new SitecoreItem.FieldVersionedKey() { Language = field.Language, Name = field.Name, Version = field.Version }] = field.Value;
          }
        }
      }
    }
  }
}
