/*
 * Template-graph helpers over an in-memory sequence of template items. They walk a template's
 * base-template chain, list the templates that name it as a direct base, test which templates a
 * diagram connector joins through the ShapeTag on its end shapes, and remove duplicates from
 * base-template ID lists. The sequence methods are lazy iterators, so their lookups run against
 * datasource each time a result is enumerated, and both template walks yield the starting template
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using SollaRo.SitecoreCommon.Data.Items;

namespace SollaRo.SitecoreCommon.Diagrammer
{
    internal static class Extensions
    {
        internal static IEnumerable<TemplateItem> GetBaseTemplates(this IEnumerable<TemplateItem> datasource, TemplateItem template)
        {
            // Seeded with the start template's ID, so a base chain that loops back to it doesn't
            // yield it twice.
            HashSet<Guid> idsYielded = new HashSet<Guid>();

            idsYielded.Add(template.ID);
            yield return template;

            foreach (Guid baseTemplateID in Data.Extensions.SelectRecursive(template.BaseTemplateIds, (id) =>
                {
                    // Supplies the next IDs to SelectRecursive: an ID not present in datasource
                    // gives an empty list instead of failing.
                    if (datasource.FirstOrDefault(t => t.ID == id) == null)
                        return new List<Guid>(0);
                    return datasource.FirstOrDefault(t => t.ID == id).BaseTemplateIds;
                }))
            {
                if (idsYielded.Contains(baseTemplateID))
                    continue;

                idsYielded.Add(baseTemplateID);

                // IDs missing from datasource are still marked as seen but yield nothing.
                var item = datasource.FirstOrDefault(t => t.ID == baseTemplateID);
                if (item != null)
                    yield return item;

            }
        }

        internal static IEnumerable<TemplateItem> GetDirectDerivingTemplates(this IEnumerable<TemplateItem> datasource, TemplateItem template)
        {
            HashSet<Guid> idsYielded = new HashSet<Guid>();

            idsYielded.Add(template.ID);
            yield return template;

            // The seen-set skips duplicates in datasource, and skips the template itself if it
            // lists its own ID as a base.
            foreach (var derivingTemplate in datasource.Where(t => t.BaseTemplateIds.Contains(template.ID)))
            {
                if (idsYielded.Contains(derivingTemplate.ID))
                    continue;

                idsYielded.Add(derivingTemplate.ID);

                yield return derivingTemplate;
            }
        }

        /// <summary>
        /// Both connector ends must be attached to shapes whose Tag is a ShapeTag, otherwise the
        /// cast or the DataSource access throws.
        /// </summary>
        internal static bool ConnectsToTemplate(this NRoutableConnector connector, TemplateItem template)
        {
            var toTemplate = ((ShapeTag)connector.ToShape.Tag).DataSource;
            var fromTemplate = ((ShapeTag)connector.FromShape.Tag).DataSource;
            return toTemplate == template || fromTemplate == template;
        }

        internal static bool ConnectsToTemplates(this NRoutableConnector connector, IEnumerable<TemplateItem> templates)
        {
            var toTemplate = ((ShapeTag)connector.ToShape.Tag).DataSource;
            var fromTemplate = ((ShapeTag)connector.FromShape.Tag).DataSource;

            return templates.Contains(toTemplate) || templates.Contains(fromTemplate);
        }

        internal static IEnumerable<Guid> GetBaseTemplatesWithoutStandardTemplate(this IEnumerable<Guid> baseTemplateIds)
        {
            var standardTemplateID = new Guid("{1930BBEB-7805-471A-A3BE-4858AC7CF696}");
            HashSet<Guid> ids = new HashSet<Guid>();

            foreach (var id in baseTemplateIds)
            {
                // Keeps first-occurrence order: for A, S, A, B, where S is the excluded ID, the
                // result is A, B.
                if (ids.Contains(id) || id == standardTemplateID)
                    continue;

                ids.Add(id);
                yield return id;
            }
        }
    }
}
