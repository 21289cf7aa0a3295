/*
 * Turns template and item data from a CodeGenDataSource into the SitecoreTemplate and SitecoreItem
 * model graph used for generation. It recurses through base templates and parent items. A
 * per-instance cache keyed by ID stores each object before its links are followed, so cycles
 * through parents or base templates get back the partly built object instead of recursing forever.
 * An item first built as a plain SitecoreItem, for example as some template's parent, is rebuilt
 * as a template when BuildTemplate asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SollaRo.SitecoreCommon.Data;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models
{
    internal class ModelBuilder : IModelBuilder
    {
        /// <summary>
        /// Shared by BuildTemplate and BuildItem; holds both templates and plain items, so entries
        /// are type-checked before use as templates.
        /// </summary>
        Dictionary<Guid, SitecoreItem> _builtTemplateCache = new Dictionary<Guid, SitecoreItem>();

        #region IModelBuilder Members

        public SitecoreTemplate BuildTemplate(TemplateItem templateItem, CodeGenDataSource sitecoreDataSource, HashSet<string> fieldsForCodeGen)
        {
            if (_builtTemplateCache.ContainsKey(templateItem.ID))
            {
                var template = _builtTemplateCache[templateItem.ID] as SitecoreTemplate;
                if (template != null)
                    return template;

                // The cached entry was built as a plain item, rebuild it as a template
                _builtTemplateCache.Remove(templateItem.ID);
            }


            // Unlike the field loop below, this lookup has no ContainsKey guard, so the template's
            // ID is expected to be in Metadata.
            var metaData = sitecoreDataSource.Metadata[templateItem.ID];
            var scTemplate = new SitecoreTemplate();

            scTemplate.ID = templateItem.ID;
            // Cached before fields, base templates and parent are built, so recursion that reaches
            // this ID again reuses this object.
            _builtTemplateCache.Add(templateItem.ID, scTemplate);

            scTemplate.Name = templateItem.Name;
            scTemplate.Path = templateItem.Path;
            scTemplate.Data = metaData == null ? "" : metaData.CodeGenData;
            scTemplate.Namespace = metaData == null ? "" : metaData.CodeGenNamespace;

            var templateId = Guid.Empty;
            // TryParse leaves templateId as Guid.Empty when the "template" property is missing or
            // malformed.
            Guid.TryParse(templateItem.Properties["template"], out templateId);
            scTemplate.TemplateId = templateId;

            scTemplate.TemplateName = templateItem.TemplateName;

            // build out sitecore fields
            foreach (var section in templateItem.Sections)
            {
                foreach (var item in section.OwnFields)
                {
                    // Only fields whose IDs have a Metadata entry become SitecoreField objects.
                    if (sitecoreDataSource.Metadata.ContainsKey(item.ID))
                    {
                        var metaDataItem = sitecoreDataSource.Metadata[item.ID];
                        var referencedItem = sitecoreDataSource.GetReferencedItem(item.ID);
                        var fItem = new SitecoreField()
                        {
                            ID = item.ID,
                            Name = item.Name,
                            Type = item.Fields["Type"] ?? "",
                            Data = metaDataItem != null ? metaDataItem.CodeGenData : "",
                            Path = referencedItem != null ? referencedItem.Path : ""
                        };

                        // The field's selected Sitecore field values come from the referenced
                        // item, not from the field definition on the template.
                        ApplySitecoreFields(fItem, referencedItem, fieldsForCodeGen);

                        scTemplate.Fields.Add(fItem);
                    }
                }
            }

            foreach (var baseTemplateId in templateItem.BaseTemplateIds)
            {
                // A base template already built as a template is reused directly; otherwise it is
                // built only when the data source returns a TemplateItem for that ID.
                if (_builtTemplateCache.ContainsKey(baseTemplateId) && _builtTemplateCache[baseTemplateId] is SitecoreTemplate)
                {
                    scTemplate.BaseTemplates.Add(_builtTemplateCache[baseTemplateId] as SitecoreTemplate);
                }
                else
                {
                    var referencedItem = sitecoreDataSource.GetReferencedItem(baseTemplateId) as TemplateItem;
                    if (referencedItem != null)
                        scTemplate.BaseTemplates.Add(BuildTemplate(referencedItem, sitecoreDataSource, fieldsForCodeGen));
                }
            }

            var scParent = templateItem.Properties["parent"];
            if (!string.IsNullOrEmpty(scParent))
            {
                // Unlike the template ID, a non-empty parent value is read with Guid.Parse, which
                // throws on a malformed value.
                var parentId = Guid.Parse(scParent);
                var referencedItem = sitecoreDataSource.GetReferencedItem(parentId);
                if (referencedItem != null)
                {
                    // Parents are built as plain items; if the same ID is later asked for as a
                    // template, BuildTemplate replaces that cache entry.
                    scTemplate.Parent = BuildItem(referencedItem, sitecoreDataSource, fieldsForCodeGen);
                }
            }

            ApplySitecoreFields(scTemplate, templateItem, fieldsForCodeGen);

            return scTemplate;
        }

        /// <summary>
        /// Returns any cached object for the ID, which may be a SitecoreTemplate built earlier,
        /// without rebuilding it.
        /// </summary>
        public SitecoreItem BuildItem(IItem item, CodeGenDataSource sitecoreDataSource, HashSet<string> fieldsForCodeGen)
        {
            if (_builtTemplateCache.ContainsKey(item.ID))
            {
                return _builtTemplateCache[item.ID];
            }

            var scItem = new SitecoreItem();
            scItem.ID = item.ID;
            var metaData = sitecoreDataSource.Metadata[item.ID];
            // Cached before the parent chain is followed, so a parent loop ends at this partly
            // built item.
            _builtTemplateCache.Add(item.ID, scItem);

            scItem.Name = item.Name;
            scItem.Path = item.Path;
            scItem.Data = metaData == null ? "" : metaData.CodeGenData;
            scItem.Namespace = metaData == null ? "" : metaData.CodeGenNamespace;

            var templateId = Guid.Empty;
            Guid.TryParse(item.Properties["template"], out templateId);
            scItem.TemplateId = templateId;

            scItem.TemplateName = item.TemplateName;

            var scParent = item.Properties["parent"];
            if (!string.IsNullOrEmpty(scParent))
            {
                var parentId = Guid.Parse(scParent);
                var referencedItem = sitecoreDataSource.GetReferencedItem(parentId);
                if (referencedItem != null)
                {
                    scItem.Parent = BuildItem(referencedItem, sitecoreDataSource, fieldsForCodeGen);
                }
            }

            ApplySitecoreFields(scItem, item, fieldsForCodeGen);


            return scItem;
        }

        #endregion

        /// <summary>
        /// Copies only fields whose names are in fieldsForCodeGen into SitecoreFields; a null set
        /// or item copies nothing, and a repeated name keeps the last value.
        /// </summary>
        private void ApplySitecoreFields(SitecoreItem scItem, IItem item, HashSet<string> fieldsForCodeGen)
        {
            if (fieldsForCodeGen != null && item != null)
            {
                foreach (Field field in item.Fields)
                {
                    if (fieldsForCodeGen.Contains(field.Name))
                    {
                        scItem.SitecoreFields[field.Name] = field.Value;
                    }
                }
            }
        }
    }
}
