/*
 * Holds per-document state for the template diagram: the full template list and the working set
 * currently drawn. The filter counts as active whenever the two lists differ in size. AddBasesOf
 * and AddDeriversOf replace the working set on the first narrowing and union into it afterwards.
 * ResetWorkingSet points it back at the full list, and Clone yields a tag with no filter.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using SollaRo.SitecoreCommon.Data.Items;
using System.Linq;

namespace SollaRo.SitecoreCommon.Diagrammer {

	internal class DrawingDocumentTag : ICloneable {
		internal IList<TemplateItem> Templates {
			get;
			private set;
		}

		internal IList<TemplateItem> TemplatesWorkingSet {
			get;
			private set;
		}

		internal bool IsWorkingSetFiltered {
			// Only the counts are compared, so a pre-filter that keeps every template, for example
			// 40 of 40, counts as unfiltered.
			get { return this.Templates.Count != this.TemplatesWorkingSet.Count; }
		}

		internal bool IsFullVersion { get; set; }

		public DrawingDocumentTag(IEnumerable<TemplateItem> templates, bool isFullVersion) {
			this.Templates = templates.ToList<TemplateItem>();
			this.TemplatesWorkingSet = templates.ToList<TemplateItem>();
			this.IsFullVersion = isFullVersion;
		}

		public DrawingDocumentTag(IEnumerable<TemplateItem> templates, IEnumerable<TemplateItem> preFilter, bool isFullVersion) {
			this.Templates = templates.ToList<TemplateItem>();
			if (preFilter != null) {
				// The order follows templates, not preFilter, and any preFilter entries not in
				// templates are dropped.
				this.TemplatesWorkingSet = templates.Where(t => preFilter.Contains(t)).ToList<TemplateItem>();
			} else {
				this.TemplatesWorkingSet = templates.ToList<TemplateItem>();
			}
			this.IsFullVersion = isFullVersion;
		}

		#region ICloneable Members

		public object Clone() {
			// The clone is built from Templates alone, so its working set is the full list
			// whatever this tag's filter is.
			return new DrawingDocumentTag(this.Templates, this.IsFullVersion);
		}

		#endregion

		internal void ResetWorkingSet() {
			// This shares the Templates list rather than copying it. Later narrowing assigns a new
			// list through ToList, so Templates itself is never modified here.
			this.TemplatesWorkingSet = this.Templates;
		}

		internal void AddBasesOf(TemplateItem selectedTemplate) {
			if (this.IsWorkingSetFiltered) {
				// add another set of templates to the working set
				this.TemplatesWorkingSet = this.TemplatesWorkingSet.Union(this.Templates.GetBaseTemplates(selectedTemplate)).ToList<TemplateItem>();
			} else {
				// The first narrowing of a full diagram replaces the working set. For example,
				// with 40 templates and a selection for which GetBaseTemplates returns 3, the set
				// drops to 3 and the diagram counts as filtered.
				this.TemplatesWorkingSet = this.Templates.GetBaseTemplates(selectedTemplate).ToList<TemplateItem>();
			}
		}

		internal void AddDeriversOf(TemplateItem selectedTemplate) {
			if (this.IsWorkingSetFiltered) {
				// add another set of templates to the working set
				this.TemplatesWorkingSet = this.TemplatesWorkingSet.Union(this.Templates.GetDirectDerivingTemplates(selectedTemplate)).ToList<TemplateItem>();
			} else {
				// As with the bases, the first narrowing replaces the full working set. Later
				// calls go through the Union branch above and add to the set.
				this.TemplatesWorkingSet = this.Templates.GetDirectDerivingTemplates(selectedTemplate).ToList<TemplateItem>();
			}
		}

	}
}
