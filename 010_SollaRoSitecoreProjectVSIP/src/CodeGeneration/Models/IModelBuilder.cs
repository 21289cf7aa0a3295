/*
 * Builds code-gen models from template items and items using a data source and a set of field
 * names; BuildTemplate's templateStack defaults to null, so callers may omit it.
 */
using SollaRo.SitecoreCommon.Data.Items;
using System;
using System.Collections.Generic;

namespace SollaRo.SitecoreProject.VSIP.CodeGeneration.Models {
	internal interface IModelBuilder {
		SitecoreTemplate BuildTemplate(TemplateItem templateItem, CodeGenDataSource sitecoreDataSource, HashSet<String> fieldsForCodeGen, Stack<Guid> templateStack = null);
		SitecoreItem BuildItem(IItem item, CodeGenDataSource sitecoreDataSource, HashSet<string> fieldsForCodeGen);
	}
}
